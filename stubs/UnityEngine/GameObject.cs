// Stand-in for Unity's GameObject: components, activation with OnEnable/OnDisable, tags, and Find by name or path.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal string scene;
        internal bool isAsset;
        internal bool blank;
        bool active = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            transform = new Transform { owner = this };
            components.Add(transform);
            if (!asset) Engine.Register(this);
        }

        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && !isAsset && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        public bool CompareTag(string tag) { return this.tag == tag; }

        internal void SetScene(string sceneName)
        {
            scene = sceneName;
            foreach (Transform child in transform.children) child.gameObject.SetScene(sceneName);
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (activeInHierarchy != was) Engine.HierarchyActivation(this, !was);
        }

        // Calls the message on every script of this object, as the engine does for SendMessage and physics callbacks.
        public void SendMessage(string methodName) { Engine.SendToObject(this, methodName, new object[0]); }
        public void SendMessage(string methodName, object value) { Engine.SendToObject(this, methodName, new[] { value }); }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        // The components a script requires come first, as in the engine.
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (r.m_Type0 != null && GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            if (type == typeof(RectTransform)) return RectTransform();
            if (typeof(EventSystems.UIBehaviour).IsAssignableFrom(type)) RectTransform();
            Component c = (Component)Activator.CreateInstance(type, true);
            c.owner = this;
            components.Add(c);
            Engine.ComponentAdded(c);
            return c;
        }

        static bool Matches(Component c, Type type) { return !c.destroyed && type.IsInstanceOfType(c); }

        public Component GetComponent(Type type)
        {
            if (type == typeof(RectTransform)) return RectTransform();
            Component found = components.FirstOrDefault(c => Matches(c, type));
            // A blank placeholder stands for content that was not written: it has every component it is asked for.
            if (found == null && blank && !type.IsAbstract && typeof(Component).IsAssignableFrom(type))
            {
                // Its references are filled before Awake and OnEnable run, as a loaded object's are.
                Engine.BeginDefer();
                try { found = AddComponent(type); Engine.BlankFiller?.Invoke(found); }
                finally { Engine.EndDefer(); }
            }
            return found;
        }

        // The scenes are not loaded, so any object asked for its RectTransform is taken for a UI object: its Transform becomes one.
        internal RectTransform RectTransform()
        {
            if (!(transform is RectTransform))
            {
                RectTransform rt = new RectTransform();
                transform.MoveTo(rt);
                components[components.IndexOf(transform)] = rt;
                transform = rt;
            }
            return (RectTransform)transform;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public T[] GetComponents<T>() { return components.Where(c => Matches(c, typeof(T))).Cast<T>().ToArray(); }

        IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy && !isAsset) yield break;
            yield return this;
            foreach (Transform child in transform.children.ToList())
                foreach (GameObject g in child.gameObject.SelfAndDescendants(includeInactive)) yield return g;
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        // The object itself is looked at first, active or not (a mask just hidden still gives its button);
        // a blank placeholder has what it is asked for.
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T found = GetComponents<T>().FirstOrDefault();
            if (found == null) found = GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
            return found == null && blank ? GetComponent<T>() : found;
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        // Includes the object itself, as the engine does.
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return SelfAndDescendants(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        // Finds an active object by name, or by a path such as "Grid/12" (from a root object when it begins with '/').
        public static GameObject Find(string name)
        {
            bool rooted = name.StartsWith("/");
            string path = name.TrimStart('/');
            int slash = path.IndexOf('/');
            string rootName = slash < 0 ? path : path.Substring(0, slash);
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (!go.activeInHierarchy || go.name != rootName || (rooted && go.transform.parent != null)) continue;
                if (slash < 0) return go;
                Transform t = go.transform.Find(path.Substring(slash + 1));
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

        public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.SceneObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
        }
    }
}
