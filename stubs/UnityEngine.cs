// Stand-in for the Unity engine, which is not rebuilt here: objects with a name, GameObjects holding
// components, and the Awake and OnDestroy calls that Unity makes on them. Texture2D, Sprite and
// SpriteRenderer are empty.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; } = "";

        // As Unity does on quit: each component of a GameObject gets its OnDestroy.
        public static void Destroy(Object obj)
        {
            // Only sends OnDestroy, at once, while Unity destroys the object itself at the frame's
            // end.
            if (obj is GameObject gameObject)
                foreach (Component component in gameObject.Components) Send(component, "OnDestroy");
        }

        private protected static void Send(Component component, string message) =>
            component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(component, null);
    }

    public class Component : Object
    {
    }

    public class MonoBehaviour : Component
    {
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new();

        public GameObject(string name) => this.name = name;

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new() { name = name };
            Components.Add(component);
            Send(component, "Awake");
            return component;
        }

        public T GetComponent<T>() => Components.OfType<T>().FirstOrDefault()!;
    }

    public class Texture2D : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
    }
}
