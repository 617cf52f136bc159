// Stand-in for the Unity engine (UnityEngine.Object): names, Unity's null for destroyed objects,
// Instantiate (clones a hierarchy and its serialized fields), Destroy at the end of the frame, Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string m_name = "";
        internal bool IsDestroyed { get; set; }
        internal bool DestroyPending { get; set; }

        public virtual string name { get { return m_name; } set { m_name = value; } }

        /// <summary>
        /// Uses the short type name, so an object named Player gives "Player (GameObject)"; Unity
        /// writes the full type name here, as in "Player (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }
        /// <summary>
        /// Returns an identity hash code, and two live objects can share one; Unity hands out
        /// instance IDs that are unique among loaded objects.
        /// </summary>
        public int GetInstanceID() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.IsDestroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return other is Object o ? this == o : (other == null && IsNull(this)); }
        public override int GetHashCode() { return GetInstanceID(); }

        public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Instantiate(original, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Instantiate(original, null, null); }

        public static void Destroy(Object obj) { Engine.Destroy(obj); }
        public static void Destroy(Object obj, float delay) { Engine.DestroyDelayed(obj, delay); }
        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // Marks the root of whatever hierarchy the target sits in, even when the target is a
            // child; Unity applies DontDestroyOnLoad only to root objects and components on them,
            // and warns for others.
            if (go != null) go.transform.root.gameObject.KeepOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type) { return type == null ? null : Engine.FindObjects(type).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = Engine.FindObjects(type).ToList();
            Array typed = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) typed.SetValue(found[i], i);
            return (Object[])typed;
        }
    }

    /// <summary>Copies a GameObject hierarchy with its components and their serialized fields.</summary>
    internal static class Cloner
    {
        public static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            // Anything that is neither a GameObject nor a Component, such as a ScriptableObject,
            // comes back as the same instance; Unity returns a new copy of it.
            if (sourceGo == null)
                return original;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            Engine.DeferAwake++;
            GameObject clone;
            try
            {
                clone = CloneObject(sourceGo, null, map);
                foreach (KeyValuePair<Object, Object> pair in map.ToList())
                    if (pair.Key is Component src && !(src is Transform))
                        CopyFields(src, (Component)pair.Value, map);
                clone.name = sourceGo.name + "(Clone)";
                Transform t = clone.transform;
                t.position = position ?? sourceGo.transform.position;
                t.rotation = rotation ?? sourceGo.transform.rotation;
            }
            finally { Engine.DeferAwake--; }
            Engine.FlushAwake();
            return original is Component c ? map[c] : clone;
        }

        static GameObject CloneObject(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            go.SetActiveSilently(src.activeSelf);
            go.layer = src.layer;
            go.tag = src.tag;
            map[src] = go;
            map[src.transform] = go.transform;
            src.transform.CopyLocalTo(go.transform);
            if (parent != null) go.transform.SetParentRaw(parent);
            foreach (Component c in src.GetComponents<Component>())
            {
                if (c is Transform) continue;
                Component copy = go.AddComponentUninitialised(c.GetType());
                if (c is Behaviour b) ((Behaviour)copy).SetEnabledSilently(b.enabled);
                map[c] = copy;
                Engine.ComponentAdded(copy);
            }
            foreach (Transform child in src.transform)
                CloneObject(child.gameObject, go.transform, map);
            return go;
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            bool engineType = IsEngineType(src.GetType());
            for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!engineType && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (f.IsNotSerialized) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
                }
            }
        }

        static bool IsEngineType(Type t)
        {
            return t.Assembly == typeof(Object).Assembly;
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (value is string || value.GetType().IsPrimitive || value.GetType().IsEnum || depth > 4) return value;
            if (value is Array arr)
            {
                Array copy = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
                return copy;
            }
            Type type = value.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value) list.Add(CopyValue(item, map, depth + 1));
                return list;
            }
            // Dictionaries are copied entry by entry with their keys shared; Unity does not
            // serialize dictionaries, so a Unity clone would not carry their contents over.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                IDictionary dict = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry e in (IDictionary)value) dict[e.Key] = CopyValue(e.Value, map, depth + 1);
                return dict;
            }
            if (type.IsClass && type.GetCustomAttribute<SerializableAttribute>() != null && type.GetConstructor(Type.EmptyTypes) != null && !typeof(Delegate).IsAssignableFrom(type))
            {
                object copy = Activator.CreateInstance(type);
                // Copies every field of the nested object, private ones included; Unity carries
                // over only the public and [SerializeField] fields of a serializable class.
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    f.SetValue(copy, CopyValue(f.GetValue(value), map, depth + 1));
                return copy;
            }
            return value;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public abstract class PropertyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ContextMenu : Attribute { public ContextMenu(string name) { } }
    [AttributeUsage(AttributeTargets.Method)] public class RuntimeInitializeOnLoadMethodAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
    public class ScriptableObject : Object { }
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
