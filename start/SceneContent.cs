// The engine's part of loading a scene: the scene's objects, and the serializer's filling of their
// references. Scenes are engine assets and are not written: a reference the scene would have set points at
// the scene's object of that type; where the scene has none, the script it names is created (under the
// object that refers to it, as a child), and anything else gets a blank object of its type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Start
{
    public sealed class SceneContent
    {
        readonly List<Component> made = new List<Component>();
        // Scripts created for a field or set to one by the scene are that field's own (a dialog's score lists and a panel's reward row are four lists).
        readonly HashSet<Component> created = new HashSet<Component>();

        static readonly Assembly game = typeof(GameManager).Assembly;

        const int ArtRow = 32;
        // Rows a script fills from the top of a list: the cup's and event's top three, a tour's three rivals, the podium.
        const int Rows = 3;

        /// <summary>A scene object named as the game finds it (by default its type's name), carrying the script.</summary>
        public T Add<T>(string name = null, bool active = true, Transform parent = null) where T : Component
        {
            return (T)Add(typeof(T), name, active, parent);
        }

        public Component Add(Type type, string name = null, bool active = true, Transform parent = null)
        {
            GameObject go = new GameObject(name ?? type.Name);
            if (parent != null) go.transform.SetParent(parent, false);
            go.SetActive(active);
            Component c = go.AddComponent(type);
            made.Add(c);
            return c;
        }

        /// <summary>One more script on an object of the scene, filled like the others.</summary>
        public T On<T>(Component owner) where T : Component
        {
            T c = owner.gameObject.AddComponent<T>();
            made.Add(c);
            return c;
        }

        /// <summary>A prefab: an asset outside the scene carrying the script, cloned by Instantiate.</summary>
        public GameObject Prefab<T>(string name = null) where T : Component
        {
            GameObject go = Engine.Asset(name ?? typeof(T).Name);
            made.Add(go.AddComponent<T>());
            return go;
        }

        /// <summary>Every concrete script of the game deriving from T, each on its own object.</summary>
        public void AddAll<T>(bool active, Transform parent = null) where T : Component
        {
            foreach (Type t in game.GetTypes().Where(t => typeof(T).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition))
                if (!made.Any(c => c.GetType() == t)) Add(t, null, active, parent);
        }

        /// <summary>Fills every serialized reference of the scene's scripts, the ones created on the way too.</summary>
        public void Wire()
        {
            foreach (Component c in made)
                foreach (FieldInfo f in Fields(c.GetType()))
                    if (f.GetValue(c) is Component part && part.GetType().Assembly == game) created.Add(part);
            for (int i = 0; i < made.Count; i++) Fill(made[i], made[i], 0);
        }

        static bool Serialized(FieldInfo f)
        {
            return (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) && !f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized;
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t.Assembly != typeof(Component).Assembly && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialized(f)) yield return f;
        }

        void Fill(object target, Component owner, int depth)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                object value = f.GetValue(target);
                if (value == null || (value is UnityEngine.Object o && !o)) f.SetValue(target, Blank(f.FieldType, f.Name, owner, depth));
                // A private list shown in the inspector only (UIDialogManager.LevelUpQueue) is the code's own, left empty.
                else if (value is IList list && list.Count == 0 && !f.FieldType.IsArray && f.IsPublic) AddSceneObjects(list, Element(f.FieldType));
            }
        }

        static Type Element(Type type)
        {
            return type.IsArray ? type.GetElementType() : type.IsGenericType ? type.GetGenericArguments()[0] : typeof(object);
        }

        void AddSceneObjects(IList list, Type element)
        {
            if (typeof(Component).IsAssignableFrom(element))
                foreach (Component c in made.Where(c => element.IsInstanceOfType(c))) list.Add(c);
        }

        // A list of objects named for a script (Popups) holds the scene's objects carrying that script (Popup).
        GameObject[] ObjectsNamedFor(string field)
        {
            string script = field.TrimEnd('s');
            return made.Where(c => c.GetType().Name == script).Select(c => c.gameObject).ToArray();
        }

        object Blank(Type type, string name, Component owner, int depth)
        {
            if (type == typeof(string)) return "";
            if (type == typeof(GameObject)) return Child(name, owner).gameObject;
            if (typeof(Component).IsAssignableFrom(type))
            {
                // A manager or menu is the scene's one; an engine component only the one named for the field.
                Component inScene = made.FirstOrDefault(c => type.IsInstanceOfType(c) && (type.Assembly == game || string.Equals(c.name, name, StringComparison.OrdinalIgnoreCase)) && !created.Contains(c));
                if (inScene != null) return inScene;
                if (type.IsAbstract) return null;
                if (type.Assembly == game) { Component c = Add(type, null, !Hidden(type), owner.transform); created.Add(c); return c; }
                return Child(name, owner).gameObject.GetComponent(type);
            }
            if (type.IsArray)
            {
                Type element = type.GetElementType();
                if (element == typeof(GameObject)) return ObjectsNamedFor(name);
                // Engine widgets (pips) that the scene has none of named for the field: a row of blank placeholders.
                bool widget = typeof(Component).IsAssignableFrom(element) && element.Assembly != game && !element.IsAbstract
                    && !made.Any(c => element.IsInstanceOfType(c) && name.Contains(c.name.TrimEnd("0123456789".ToCharArray())));
                if (typeof(UnityEngine.Object).IsAssignableFrom(element) && (!typeof(Component).IsAssignableFrom(element) || widget))
                {
                    // Art looked up by index (avatars, icons per league): a row of blank placeholders.
                    Array art = Array.CreateInstance(element, ArtRow);
                    for (int i = 0; i < ArtRow; i++) art.SetValue(widget ? Widget(name + i, owner).GetComponent(element) : Blank(element, name + i, owner, depth), i);
                    return art;
                }
                bool script = typeof(Component).IsAssignableFrom(element);
                List<Component> found = script ? made.Where(c => element.IsInstanceOfType(c) && !created.Contains(c)).ToList() : new List<Component>();
                // Rows of the game's widgets that the scene has none of (standings, rivals): a row of the field's own.
                if (found.Count == 0 && script && element.Assembly == game && !element.IsAbstract)
                    for (int i = 0; i < Rows; i++) { Component c = Add(element, element.Name + i, true, owner.transform); created.Add(c); found.Add(c); }
                Array array = Array.CreateInstance(element, found.Count);
                for (int i = 0; i < found.Count; i++) array.SetValue(found[i], i);
                return array;
            }
            if (typeof(UnityEngine.Object).IsAssignableFrom(type))
            {
                if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null) return null;
                UnityEngine.Object asset = (UnityEngine.Object)Activator.CreateInstance(type);
                asset.name = name;
                return asset;
            }
            if (typeof(Delegate).IsAssignableFrom(type) || type.IsInterface || type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null) return null;
            if (typeof(IList).IsAssignableFrom(type))
            {
                IList list = (IList)Activator.CreateInstance(type);
                AddSceneObjects(list, Element(type));
                return list;
            }
            if (!type.IsSerializable || depth > 3) return null;
            object data = Activator.CreateInstance(type);
            Fill(data, owner, depth + 1);
            return data;
        }

        // Dialogs, panels and popups wait hidden until the code shows them.
        static bool Hidden(Type type)
        {
            return type.Name.EndsWith("Dialog") || type.Name.EndsWith("Panel") || type.Name.EndsWith("Popup") || type.Name.EndsWith("Menu");
        }

        // Under its own blank holder, as a widget sits in its container: code hiding x.transform.parent hides the holder.
        static Transform Child(string name, Component owner)
        {
            return Engine.Blank(name, Engine.Blank(name + "Holder", owner.transform).transform).transform;
        }

        // A widget of a row holds its content as its first child (a car preview its car).
        static GameObject Widget(string name, Component owner)
        {
            GameObject widget = Child(name, owner).gameObject;
            Engine.Blank("Content", widget.transform);
            return widget;
        }

        /// <summary>Fills a script added later to a blank placeholder, from the scene's live objects.</summary>
        public static void FillLater(Component added)
        {
            SceneContent s = new SceneContent();
            s.made.AddRange(UnityEngine.Object.FindObjectsOfType<Component>().Where(c => c != added && c.GetType().Assembly == game));
            int first = s.made.Count;
            s.made.Add(added);
            for (int i = first; i < s.made.Count; i++) s.Fill(s.made[i], s.made[i], 0);
        }
    }
}
