// Stand-in for UnityEngine's object model (Object, GameObject, Component, Behaviour, MonoBehaviour)
// on a blank scene: missing children, components and serialized references are made blank on demand.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int iNextId = 1;
        readonly int iId = iNextId++;
        string strName;
        internal bool bDestroyed;

        public virtual string name { get { return strName; } set { strName = value; } }
        public override string ToString() { return name; }
        public override int GetHashCode() { return iId; }
        public override bool Equals(object other) { return other is Object o && this == o; }

        static bool IsDead(Object o) { return o is null || o.bDestroyed; }
        public static bool operator ==(Object a, Object b)
        {
            if (IsDead(a) || IsDead(b))
                return IsDead(a) && IsDead(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsDead(o); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsDead(obj)) return;
            if (t > 0f) { EngineLoop.AddTimer(t, false, () => DestroyImmediate(obj)); return; }
            // Unity always waits until after the current frame's update loop to destroy an object,
            // even with no delay. This stub destroys it at once, so the object already reads as
            // null on the very next line.
            DestroyImmediate(obj);
        }
        public static void DestroyImmediate(Object obj)
        {
            if (IsDead(obj)) return;
            // Destroying a Transform here destroys its whole GameObject, whereas Unity refuses to
            // destroy a Transform component and logs an error.
            if (obj is GameObject go) go.DestroyTree();
            else if (obj is Transform tr) tr.gameObject.DestroyTree();
            else if (obj is Component c) c.gameObject.RemoveComponent(c);
            else obj.bDestroyed = true;
        }
        /// <summary>
        /// This stub does nothing here, unlike Unity, which keeps the object alive across scene
        /// loads. ClearScene marks every object destroyed no matter what.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in GameObject.AllObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                    if (type.IsInstanceOfType(c)) return c;
            }
            return null;
        }
        public static T FindObjectOfType<T>() where T : Object { return FindObjectOfType(typeof(T)) as T; }

        public static T Instantiate<T>(T original) where T : Object { return Instantiate(original, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T clone = Instantiate(original, null);
            Transform tr = (clone as GameObject)?.transform ?? (clone as Component)?.transform;
            tr.position = position;
            tr.rotation = rotation;
            return clone;
        }
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (original is GameObject go) return GameObject.Clone(go, parent) as T;
            if (original is Component c)
            {
                GameObject copy = GameObject.Clone(c.gameObject, parent);
                return copy.GetComponent(c.GetType()) as T;
            }
            // Any Object that is neither a GameObject nor a Component comes back as the original
            // itself, not as a new copy as in Unity.
            return original;
        }
    }

    public sealed class GameObject : Object
    {
        static readonly List<GameObject> listAll = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        bool bActiveSelf = true;
        internal bool bAsset;   // a prefab or loaded asset: outside the scene until instantiated
        internal bool bBlank;   // made by the blank scene, not by the game
        internal bool bFilled;  // its blank children were made

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        internal GameObject(string strname, bool basset)
        {
            name = strname;
            bAsset = basset;
            listAll.Add(this);
            // Every object here gets a RectTransform as its first component, where Unity gives a
            // new GameObject a plain Transform.
            AddComponent(typeof(RectTransform));
        }

        internal static List<GameObject> AllObjects() { return listAll.ToList(); }
        internal static void ClearScene()
        {
            foreach (GameObject go in listAll.ToList())
            {
                go.bDestroyed = true;
                foreach (Component c in go.components) c.bDestroyed = true;
            }
            listAll.Clear();
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public bool activeSelf { get { return bActiveSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                if (bDestroyed || bAsset) return false;
                for (Transform t = transform; t != null; t = t.parent)
                    if (!t.gameObject.bActiveSelf || t.gameObject.bAsset) return false;
                return true;
            }
        }
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag here, while Unity throws when a tag that is not defined
        /// in the project is set.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool CompareTag(string strtag) { return tag == strtag; }

        public void SetActive(bool value)
        {
            if (bActiveSelf == value) return;
            if (!value)
            {
                List<Behaviour> wasOn = ActiveBehavioursInTree();
                bActiveSelf = false;
                foreach (Behaviour b in wasOn) b.SendDisable();
                return;
            }
            bActiveSelf = true;
            if (activeInHierarchy) ActivateTree();
        }

        List<Behaviour> ActiveBehavioursInTree()
        {
            var list = new List<Behaviour>();
            if (!activeInHierarchy) return list;
            foreach (GameObject go in TreeObjects())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components.ToList())
                        if (c is Behaviour b && b.enabled && b.bAwoken) list.Add(b);
            return list;
        }

        internal IEnumerable<GameObject> TreeObjects()
        {
            yield return this;
            foreach (Transform child in transform.children.ToList())
                foreach (GameObject go in child.gameObject.TreeObjects())
                    yield return go;
        }

        internal void ActivateTree()
        {
            foreach (GameObject go in TreeObjects().ToList())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToList())
                    if (c is Behaviour b) b.SendAwakeEnable();
            }
        }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            c.name = name;
            components.Add(c);
            BlankScene.FillSerializedFields(c);
            if (c is Behaviour b && activeInHierarchy) b.SendAwakeEnable();
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        internal Component FindComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        // Blank scene: an object that lacks the component asked for gets a blank one.
        public Component GetComponent(Type type)
        {
            Component c = FindComponent(type);
            if (c != null || bDestroyed || type.IsAbstract || type.IsInterface) return c;
            // Unity returns null for a missing component instead of adding one. So a null test on
            // GetComponent only sees null here for a destroyed object or an abstract or interface
            // type.
            return AddComponent(type);
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            BlankScene.FillChildren(transform, typeof(T));
            return FindInTree<T>(includeInactive).ToArray();
        }
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            List<T> all = FindInTree<T>(includeInactive);
            // When no match is found, this stub falls back to GetComponent, which adds a blank
            // component. Unity returns null instead.
            return all.Count > 0 ? all[0] : GetComponent<T>();
        }
        List<T> FindInTree<T>(bool includeInactive)
        {
            var list = new List<T>();
            foreach (GameObject go in TreeObjects())
            {
                if (!includeInactive && !go.activeInHierarchy && !bAsset) continue;
                foreach (Component c in go.components)
                    if (c is T t) list.Add(t);
            }
            return list;
        }

        internal void RemoveComponent(Component c)
        {
            if (c is Transform) { DestroyTree(); return; }
            if (c is Behaviour b && b.enabled && b.bAwoken && activeInHierarchy) b.SendDisable();
            if (c is MonoBehaviour mb) mb.StopRuntime();
            components.Remove(c);
            c.bDestroyed = true;
        }

        internal void DestroyTree()
        {
            if (bDestroyed) return;
            foreach (GameObject go in TreeObjects().ToList())
            {
                foreach (Component c in go.components.ToList())
                {
                    if (c is Behaviour b && b.enabled && b.bAwoken && go.activeInHierarchy) b.SendDisable();
                    if (c is MonoBehaviour mb) { mb.StopRuntime(); mb.SendMessageIfAny("OnDestroy"); }
                    c.bDestroyed = true;
                }
                go.bDestroyed = true;
                listAll.Remove(go);
            }
            transform.SetParent(null);
        }

        /// <summary>
        /// Only an exact name match counts here, whereas Unity also accepts a path such as a
        /// parent's name, a slash and a child's name.
        /// </summary>
        public static GameObject Find(string strname)
        {
            foreach (GameObject go in listAll)
                if (go.name == strname && go.activeInHierarchy) return go;
            return null;
        }

        // Instantiate: copies the tree, its components and their fields; references into the copied
        // tree are pointed at the copies, as the engine does.
        internal static GameObject Clone(GameObject original, Transform parent)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CloneTree(original, parent, map, true);
            foreach (var pair in map)
                if (pair.Value is Component c && !(c is Transform))
                    BlankScene.CopyFields((Component)pair.Key, c, map);
            if (copy.activeInHierarchy) copy.ActivateTree();
            return copy;
        }

        static GameObject CloneTree(GameObject original, Transform parent, Dictionary<object, object> map, bool broot)
        {
            var copy = new GameObject(broot ? original.name + "(Clone)" : original.name, true);
            copy.bBlank = original.bBlank;
            copy.bActiveSelf = original.bActiveSelf;
            copy.layer = original.layer;
            copy.tag = original.tag;
            map[original] = copy;
            map[original.transform] = copy.transform;
            copy.transform.CopyLocal(original.transform);
            if (parent != null) copy.transform.SetParent(parent, false);
            foreach (Component c in original.components)
            {
                if (c is Transform) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.go = copy;
                cc.name = copy.name;
                if (c is Behaviour b) ((Behaviour)cc).SetEnabledRaw(b.enabled);
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in original.transform.children.ToList())
                CloneTree(child.gameObject, copy.transform, map, false);
            copy.bAsset = false;
            return copy;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go != null ? go.name : base.name; } set { if (go != null) go.name = value; else base.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        bool bEnabled = true;
        internal bool bAwoken;
        bool bOnEnableSent;

        public bool enabled
        {
            get { return bEnabled; }
            set
            {
                if (bEnabled == value) return;
                bEnabled = value;
                if (go == null || !go.activeInHierarchy) return;
                if (value) SendAwakeEnable();
                else SendDisable();
            }
        }
        public bool isActiveAndEnabled { get { return bEnabled && go != null && go.activeInHierarchy; } }
        internal void SetEnabledRaw(bool value) { bEnabled = value; }

        internal virtual void SendAwakeEnable()
        {
            if (bDestroyed) return;
            if (!bAwoken)
            {
                bAwoken = true;
                OnAwakeMessage();
                if (bDestroyed || !go.activeInHierarchy) return;
            }
            if (bEnabled && !bOnEnableSent)
            {
                bOnEnableSent = true;
                OnEnableMessage();
            }
        }
        internal virtual void SendDisable()
        {
            if (!bOnEnableSent) return;
            bOnEnableSent = false;
            OnDisableMessage();
        }
        internal virtual void OnAwakeMessage() { }
        internal virtual void OnEnableMessage() { }
        internal virtual void OnDisableMessage() { }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool bStarted;
        internal readonly List<Coroutine> listCoroutines = new List<Coroutine>();
        internal readonly List<EngineLoop.Timer> listInvokes = new List<EngineLoop.Timer>();

        internal override void OnAwakeMessage()
        {
            EngineLoop.Register(this);
            SendMessageIfAny("Awake");
        }
        internal override void OnEnableMessage() { SendMessageIfAny("OnEnable"); }
        internal override void OnDisableMessage()
        {
            // Coroutines stop when the object is deactivated, as in the engine.
            if (!go.activeInHierarchy) StopAllCoroutines();
            SendMessageIfAny("OnDisable");
        }
        internal void StopRuntime()
        {
            StopAllCoroutines();
            CancelInvoke();
            EngineLoop.Unregister(this);
        }

        internal bool SendMessageIfAny(string strmethod, params object[] args)
        {
            MethodInfo mi = EngineLoop.FindMessage(GetType(), strmethod);
            if (mi == null) return false;
            object res = mi.Invoke(this, mi.GetParameters().Length == 0 ? null : args);
            if (res is IEnumerator routine) StartCoroutine(routine);
            return true;
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine(this, routine);
            listCoroutines.Add(co);
            co.Step();
            return co;
        }
        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo mi = EngineLoop.FindMessage(GetType(), methodName);
            var co = new Coroutine(this, (IEnumerator)mi.Invoke(this, null));
            listCoroutines.Add(co);
            co.Step();
            return co;
        }
        public void StopCoroutine(Coroutine routine) { routine?.Stop(); }
        public void StopAllCoroutines()
        {
            foreach (Coroutine co in listCoroutines.ToList()) co.Stop();
        }

        public void Invoke(string methodName, float time) { AddInvoke(methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { AddInvoke(methodName, time, repeatRate); }
        void AddInvoke(string methodName, float time, float repeat)
        {
            MethodInfo mi = EngineLoop.FindMessage(GetType(), methodName);
            EngineLoop.Timer timer = null;
            timer = EngineLoop.AddTimer(time, false, () =>
            {
                if (bDestroyed) return;
                if (repeat <= 0f) listInvokes.Remove(timer);
                mi.Invoke(this, null);
            }, repeat);
            timer.strName = methodName;
            timer.owner = this;
            lock (listInvokes) listInvokes.Add(timer);
        }
        public void CancelInvoke()
        {
            lock (listInvokes)
            {
                foreach (EngineLoop.Timer t in listInvokes) t.bCancelled = true;
                listInvokes.Clear();
            }
        }
        public void CancelInvoke(string methodName)
        {
            lock (listInvokes)
            {
                foreach (EngineLoop.Timer t in listInvokes.Where(t => t.strName == methodName).ToList())
                {
                    t.bCancelled = true;
                    listInvokes.Remove(t);
                }
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    /// <summary>
    /// The type passed in is dropped, and AddComponent never reads this attribute, so required
    /// components are not added along with the component as they are in Unity.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute { public RequireComponent(Type type) { } }
}
