// The scenes' content: the objects each scene's code expects, created as the engine would load them.
// Scenes are engine assets and are not written; a serialized reference gets a blank object of its type.
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

namespace Start
{
    public static class Scenes
    {
        public static void Build(string scene)
        {
            switch (scene)
            {
                case "SplashScene":
                    Add<SplashScene>("SplashScene");
                    break;
                case "InitScene":
                    Add<InitScene>("InitScene");
                    break;
                case "PreloaderScene":
                    Add<Preloader>("Preloader");
                    break;
                case "MenuScene":
                    Add<GameManager>("GameManager");
                    break;
            }
        }

        /// <summary>A scene object named as the game finds it, carrying the script with its references filled.</summary>
        public static T Add<T>(string name, Transform parent = null) where T : Component
        {
            GameObject go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            T component = go.AddComponent<T>();
            Fill(component);
            return component;
        }

        /// <summary>
        /// What the engine's serializer gives a script: each serialized field left empty gets a blank value
        /// of its type (an empty string, array or list, a new data object, a placeholder object or asset).
        /// </summary>
        public static void Fill(object target)
        {
            for (Type t = target.GetType(); t != null && t.Assembly != typeof(Component).Assembly && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) || f.IsInitOnly || f.IsNotSerialized) continue;
                    object value = f.GetValue(target);
                    if (value == null || (value is UnityEngine.Object o && !o)) f.SetValue(target, Blank(f.FieldType, f.Name));
                }
        }

        static object Blank(Type type, string name)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (typeof(GameObject) == type) return Placeholder(name);
            if (typeof(Component).IsAssignableFrom(type))
                return type.IsAbstract ? null : Placeholder(name).AddComponent(type);
            if (typeof(UnityEngine.Object).IsAssignableFrom(type) || typeof(Delegate).IsAssignableFrom(type) || type.IsInterface || type.IsAbstract)
                return null;
            if ((type.IsSerializable || typeof(IList).IsAssignableFrom(type)) && type.GetConstructor(Type.EmptyTypes) != null)
                return Activator.CreateInstance(type);
            return null;
        }

        /// <summary>A blank asset (a prefab or a reference the scene would have set), outside the scene's live objects.</summary>
        static GameObject Placeholder(string name)
        {
            return Engine.Asset(name);
        }
    }
}
