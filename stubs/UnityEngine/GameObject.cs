// Part of the stand-in for the Unity engine: GameObject (components, activity, tags, messages, Find).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Keeps a scene object's components in a list with the Transform first, registers the object
    /// with EngineHost when it is built, and passes activity changes and added components on to
    /// EngineHost.Refresh. Lookups skip components flagged destroyed, and child searches go depth
    /// first through the transform's children, stopping at inactive objects unless told to include
    /// them. Tags are free strings in this stub: any value can be set, compared or searched for,
    /// and a tag nobody uses just matches nothing, unlike Unity, which throws for a tag that is not
    /// defined in its tag list.
    /// </summary>
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool dontDestroyOnLoad;
        internal readonly bool isAsset;

        public GameObject(string name)
        {
            this.name = name;
            isAsset = EngineHost.buildingAsset > 0;
            Attach(new Transform());
            EngineHost.Register(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public bool CompareTag(string tag) { return this.tag == tag; }

        #region Activity

        public bool activeSelf { get { return activeSelfValue; } }
        public bool activeInHierarchy
        {
            get
            {
                Transform parent = transform.parent;
                return activeSelfValue && (parent == null || parent.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value)
            {
                return;
            }
            activeSelfValue = value;
            EngineHost.Refresh(this);
        }

        #endregion

        #region Components

        void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(req.m_Type0) == null)
                {
                    AddComponent(req.m_Type0);
                }
            }
            Component c = AddComponentOnly(type);
            EngineHost.Refresh(this);
            return c;
        }

        /// <summary>Adds without required components and without running Awake/OnEnable.</summary>
        internal Component AddComponentOnly(Type type)
        {
            if (type == typeof(Transform))
            {
                return transform;
            }
            if (type == typeof(RectTransform))
            {
                if (!(transform is RectTransform))
                {
                    RectTransform rect = new RectTransform();
                    rect.go = this;
                    rect.TakeOver(transform);
                    components[0] = rect;
                }
                return transform;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>(false).FirstOrDefault(); }
        public Component GetComponentInChildren(Type type) { return GetComponentsInChildren(type, false).FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }

        internal List<Component> GetComponentsInChildren(Type type, bool includeInactive)
        {
            List<Component> found = new List<Component>();
            Collect(this, type, includeInactive, found);
            return found;
        }

        static void Collect(GameObject go, Type type, bool includeInactive, List<Component> found)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            found.AddRange(go.components.Where(c => type.IsInstanceOfType(c) && !c.destroyed));
            foreach (Transform child in go.transform.children.ToList())
            {
                Collect(child.gameObject, type, includeInactive, found);
            }
        }

        #endregion

        #region Messages

        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        /// <summary>Not sent to an inactive object.</summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy)
            {
                return;
            }
            bool received = false;
            foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToList())
            {
                if (!mb.destroyed)
                {
                    received |= EngineHost.Message(mb, methodName, value);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError(string.Format("SendMessage {0} has no receiver!", methodName));
            }
        }

        #endregion

        #region Find

        public static GameObject Find(string name)
        {
            string[] path = name.Trim('/').Split('/');
            foreach (GameObject go in EngineHost.SceneObjects())
            {
                if (go.activeInHierarchy && go.name == path[path.Length - 1] && MatchesPath(go.transform, path, name.StartsWith("/")))
                {
                    return go;
                }
            }
            return null;
        }

        static bool MatchesPath(Transform t, string[] path, bool fromRoot)
        {
            for (int i = path.Length - 1; i >= 0; i--, t = t.parent)
            {
                if (t == null || t.name != path[i])
                {
                    return false;
                }
            }
            return !fromRoot || t == null;
        }

        public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return EngineHost.SceneObjects().Where(go => go.activeInHierarchy && go.tag == tag).ToArray();
        }

        #endregion
    }
}
