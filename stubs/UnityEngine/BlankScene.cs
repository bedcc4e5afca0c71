// Stand-in for the scene and prefab data the engine would load: a component's null serialized
// references get blank objects, each under a blank parent of its own, when it is added. Fields
// named prf* are prefabs (assets kept out of the scene until instantiated); a serialized array
// gets ArrayCount blank entries, and an empty serialized dictionary of objects keyed by int gets
// them under keys 1..ArrayCount. A blank object whose children are counted or listed before it
// has any gets ChildCount blank children.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class BlankScene
    {
        public const int ArrayCount = 18;
        public const int ChildCount = 10;
        static readonly List<Component> listFilling = new List<Component>();

        internal static GameObject NewBlank(string name, bool basset)
        {
            var go = new GameObject(name, basset);
            go.bBlank = true;
            return go;
        }

        internal static void FillChildren(Transform t, Type component)
        {
            GameObject go = t.gameObject;
            if (!go.bBlank || go.bFilled || t.children.Count > 0) return;
            go.bFilled = true;
            for (int i = 0; i < ChildCount; i++)
            {
                GameObject child = NewBlank(go.name + i, false);
                child.transform.SetParent(t, false);
                if (component != null && typeof(Component).IsAssignableFrom(component)) child.GetComponent(component);
            }
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic && !f.IsNotSerialized) || f.IsDefined(typeof(SerializeField), true) || f.GetCustomAttributes(true).Any(a => a.GetType().Name == "OdinSerializeAttribute"))
                        yield return f;
        }

        static bool IsBlankable(Type t)
        {
            if (!typeof(Object).IsAssignableFrom(t) || t.IsAbstract) return false;
            if (typeof(Component).IsAssignableFrom(t) || t == typeof(GameObject)) return true;
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }

        internal static void FillSerializedFields(Component c)
        {
            if (c is Transform) return;
            listFilling.Add(c);
            try
            {
                foreach (FieldInfo f in SerializedFields(c.GetType()))
                {
                    Type ft = f.FieldType;
                    if (f.GetValue(c) != null && !(f.GetValue(c) is IDictionary)) continue;
                    bool bprefab = f.Name.StartsWith("prf", StringComparison.OrdinalIgnoreCase);
                    if (ft.IsArray && IsBlankable(ft.GetElementType()))
                    {
                        Array arr = Array.CreateInstance(ft.GetElementType(), ArrayCount);
                        for (int i = 0; i < ArrayCount; i++) arr.SetValue(MakeBlank(ft.GetElementType(), f.Name + i, c, bprefab), i);
                        f.SetValue(c, arr);
                    }
                    else if (IsBlankable(ft))
                        f.SetValue(c, MakeBlank(ft, f.Name, c, bprefab));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(Dictionary<,>) && ft.GetGenericArguments()[0] == typeof(int) && IsBlankable(ft.GetGenericArguments()[1]))
                    {
                        // A serialized dictionary of scene objects: keys 1..ArrayCount.
                        var dic = (IDictionary)(f.GetValue(c) ?? Activator.CreateInstance(ft));
                        if (dic.Count == 0)
                            for (int i = 1; i <= ArrayCount; i++) dic[i] = MakeBlank(ft.GetGenericArguments()[1], f.Name + i, c, bprefab);
                        f.SetValue(c, dic);
                    }
                }
            }
            finally { listFilling.Remove(c); }
        }

        static object MakeBlank(Type type, string name, Component owner, bool bprefab)
        {
            if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject))
            {
                // A reference back to an object being filled up the chain points at that object.
                foreach (Component filling in listFilling)
                    if (type.IsInstanceOfType(filling) && filling != owner) return filling;
                GameObject go = NewBlank(name, bprefab);
                if (!bprefab)
                {
                    // A scene object has a parent of its own in the hierarchy, a blank one here.
                    GameObject parent = NewBlank(name + "Parent", false);
                    parent.transform.SetParent(owner.transform, false);
                    go.transform.SetParent(parent.transform, false);
                }
                if (type == typeof(GameObject)) return go;
                if (typeof(Transform).IsAssignableFrom(type)) return go.transform;
                return go.AddComponent(type);
            }
            var obj = (Object)Activator.CreateInstance(type, true);
            obj.name = name;
            return obj;
        }

        // Instantiate: fields are copied; those pointing into the copied tree are pointed at the copies.
        internal static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly) continue;
                    object v = f.GetValue(from);
                    if (v != null && map.TryGetValue(v, out object mapped)) v = mapped;
                    else if (v is Array arr && typeof(Object).IsAssignableFrom(arr.GetType().GetElementType()))
                    {
                        var copy = (Array)arr.Clone();
                        for (int i = 0; i < copy.Length; i++)
                            if (copy.GetValue(i) != null && map.TryGetValue(copy.GetValue(i), out object m)) copy.SetValue(m, i);
                        v = copy;
                    }
                    f.SetValue(to, v);
                }
            }
        }
    }
}
