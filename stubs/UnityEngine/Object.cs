// Part of the stand-in for the Unity engine: UnityEngine.Object (fake null, Destroy, Instantiate, Find).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's Object with fake null, queued Destroy and an Instantiate that rebuilds a
    /// GameObject tree by reflection and re-points references into the copy; its HideFlags has only
    /// None, where Unity defines several flags that hide objects or keep them from being saved or
    /// unloaded.
    /// </summary>
    public enum HideFlags { None = 0 }

    public class Object
    {
        static int nextId;

        int instanceId = --nextId;
        string nameValue;
        internal bool destroyed;

        /// <summary>A component shares the name of its GameObject.</summary>
        public string name
        {
            get { return NameOwner.nameValue; }
            set { NameOwner.nameValue = value; }
        }
        Object NameOwner { get { return this is Component c && !ReferenceEquals(c.go, null) ? c.go : this; } }
        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() { return instanceId; }

        public override string ToString() { return string.Format("{0} ({1})", name, GetType().FullName); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
        public override int GetHashCode() { return instanceId; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn)
            {
                return an && bn;
            }
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        #region Destroy

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj))
            {
                return;
            }
            EngineHost.QueueDestroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                // The whole hierarchy under the root is kept even when the target is a child;
                // Unity keeps only a root GameObject, or a component on one, and for a child it
                // warns and does nothing.
                go.transform.root.gameObject.dontDestroyOnLoad = true;
            }
        }

        #endregion

        #region Find

        /// <summary>The components of type T on active objects.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            // Only components on active scene objects are found here; Unity's FindObjectsOfType
            // also returns other loaded Objects of type T, such as ScriptableObject instances.
            return EngineHost.SceneObjects().Where(go => go.activeInHierarchy).SelectMany(go => go.components).OfType<T>().ToArray();
        }

        #endregion

        #region Instantiate

        public static Object Instantiate(Object original) { return Clone(original, null, null); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, position, rotation); }

        static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // Anything that is neither a GameObject nor a Component gets a shallow copy, so
                // its reference fields stay shared with the original; Unity copies such an object
                // by serializing it.
                Object copy = (Object)original.MemberwiseClone();
                copy.instanceId = --nextId;
                copy.name = original.name + "(Clone)";
                return copy;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceComparer.Instance);
            GameObject root;
            using (EngineHost.DeferLifecycle())
            {
                root = CloneTree(source, null, map);
                root.name = source.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in map.ToList())
                {
                    if (pair.Key is Component)
                    {
                        CopyFields(pair.Key, pair.Value, map);
                    }
                }
                if (position.HasValue)
                {
                    root.transform.position = position.Value;
                }
                if (rotation.HasValue)
                {
                    root.transform.rotation = rotation.Value;
                }
            }
            EngineHost.Refresh(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.activeSelfValue = source.activeSelf;
            map[source] = copy;
            foreach (Component c in source.components)
            {
                Component n;
                if (c is Transform)
                {
                    if (c is RectTransform)
                    {
                        copy.AddComponentOnly(typeof(RectTransform));
                    }
                    n = copy.transform;
                    n.transform.localPosition = c.transform.localPosition;
                    n.transform.localRotation = c.transform.localRotation;
                    n.transform.localScale = c.transform.localScale;
                }
                else
                {
                    n = copy.AddComponentOnly(c.GetType());
                }
                map[c] = n;
            }
            copy.transform.SetParent(parent, false);
            foreach (Transform child in source.transform.children.ToList())
            {
                CloneTree(child.gameObject, copy.transform, map);
            }
            return copy;
        }

        /// <summary>
        /// Copies what Unity would serialize: the fields of engine types (but readonly ones), and the
        /// public or [SerializeField] fields of scripts that hold a serializable type ([Serializable]
        /// values are copied, not shared). References into the cloned tree are re-pointed.
        /// </summary>
        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
        {
            if (from is Behaviour b)
            {
                ((Behaviour)to).enabledValue = b.enabledValue;
            }
            for (Type t = from.GetType(); t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform) && t != typeof(RectTransform); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || !engineType && (f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || !Serializable(f.FieldType)))
                    {
                        continue;
                    }
                    f.SetValue(to, Remap(f.GetValue(from), map, depth));
                }
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Serializable(t.GetGenericArguments()[0]);
            }
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.Assembly == typeof(Object).Assembly)
            {
                return t.IsValueType;
            }
            return t.IsSerializable && !t.IsGenericType && t.Assembly != typeof(object).Assembly;
        }

        static object Remap(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object n) ? n : o;
            }
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(Remap(copy.GetValue(i), map, depth), i);
                }
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(Remap(item, map, depth));
                }
                return copy;
            }
            if (value != null && !(value is string) && value.GetType().IsClass && depth < 10 && Serializable(value.GetType()))
            {
                Type type = value.GetType();
                object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true) : FormatterServices.GetUninitializedObject(type);
                CopyFields(value, copy, map, depth + 1);
                return copy;
            }
            return value;
        }

        #endregion

        internal class ReferenceComparer : IEqualityComparer<Object>
        {
            public static readonly ReferenceComparer Instance = new ReferenceComparer();
            public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }
            public int GetHashCode(Object o) { return o.instanceId; }
        }
    }
}
