// Stand-in for the Unity engine (UnityEngine.dll): only the members that the plug-in
// and its host example use.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        // Every object created stays loaded, and so findable, as the engine's assets are.
        static readonly List<Object> loaded = new List<Object>();

        public string name { get; set; }

        public Object()
        {
            lock (loaded) loaded.Add(this);
        }

        internal static Object[] Loaded()
        {
            lock (loaded) return loaded.ToArray();
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            return new T();
        }
    }

    public class MonoBehaviour : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public static class Resources
    {
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            return Object.Loaded().Where(type.IsInstanceOfType).ToArray();
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            return Object.Loaded().OfType<T>().ToArray();
        }
    }
}
