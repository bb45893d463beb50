// Stand-in of the Unity engine: the object model (Object, GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        internal readonly int instanceId = Engine.NextId();
        private string objectName;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public int GetInstanceID() => instanceId;

        public override string ToString() => name + " (" + GetType().FullName + ")";

        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;

        public override int GetHashCode() => instanceId;

        public static implicit operator bool(Object o) => !IsNull(o);

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        private static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj))
                return;
            Engine.QueueDestroy(obj, Time.time + t);
        }

        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
                go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Clone(original, parent);

        /// <summary>
        /// This stub ignores worldPositionStays, so this overload acts like the one without it; in
        /// Unity, false places the copy relative to the new parent instead of keeping its world
        /// position.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Engine.Clone(original, parent);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Instantiate(original, position, rotation, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            T copy = (T)Engine.Clone(original, parent);
            Transform t = (copy as GameObject)?.transform ?? (copy as Component)?.transform;
            if (t != null)
            {
                t.position = position;
                t.rotation = rotation;
            }
            return copy;
        }

        public static Object Instantiate(Object original) => Engine.Clone(original, null);

        public static Object Instantiate(Object original, Transform parent) => Engine.Clone(original, parent);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Instantiate<Object>(original, position, rotation, null);

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (!go.activeInHierarchy)
                    continue;
                if (type.IsInstanceOfType(go))
                    found.Add(go);
                foreach (Component c in go.components)
                    if (type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled))
                        found.Add(c);
            }
            return found.ToArray();
        }

        internal virtual Object CloneAsset() => (Object)MemberwiseClone();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeFlag = true;
        internal bool dontDestroyOnLoad;
        internal bool isAsset;
        private readonly Transform ownTransform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            isAsset = Engine.BuildingAssets;
            // In this stub every new GameObject gets a RectTransform, unlike Unity, where a new
            // GameObject gets a plain Transform.
            ownTransform = (Transform)Engine.CreateComponent(this, typeof(RectTransform));
            Engine.Register(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type type in components)
                AddComponent(type);
        }

        public Transform transform => ownTransform;

        public GameObject gameObject => this;

        /// <summary>
        /// This stub accepts any string as a tag, unlike Unity, which throws when the tag is not
        /// defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public int layer { get; set; }

        public bool activeSelf => activeFlag;

        public bool activeInHierarchy => !destroyed && !isAsset && activeFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public bool CompareTag(string value) => tag == value;

        public void SetActive(bool value)
        {
            if (activeFlag == value || destroyed)
                return;
            bool wasActive = activeInHierarchy;
            activeFlag = value;
            Engine.ActiveChanged(this, wasActive);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            Component c = Engine.CreateComponent(this, componentType);
            Engine.Added(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>() => components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            // The object itself is always searched; its children only while active, unless inactive ones are asked for.
            found.AddRange(GetComponents<T>());
            foreach (Transform child in transform.children.ToArray())
                Collect(child.gameObject, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy && !go.isAsset)
                return;
            found.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform.children.ToArray())
                Collect(child.gameObject, includeInactive, found);
        }

        public T GetComponentInParent<T>() => GetComponentsInParent<T>().FirstOrDefault();

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            for (Transform t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy)
                    found.AddRange(t.gameObject.GetComponents<T>());
            return found.ToArray();
        }

        public static GameObject FindGameObjectWithTag(string tag) => Engine.LiveObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);

        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);

        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.LiveObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();

        /// <summary>
        /// This stub matches only an exact name, unlike Unity, which also reads a name containing
        /// slashes as a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => Engine.LiveObjects().FirstOrDefault(g => g.activeInHierarchy && g.name == name);
    }

    public class Component : Object
    {
        internal GameObject owner;
        internal bool awoken;
        internal bool live;
        internal bool started;

        public GameObject gameObject => owner;

        public Transform transform => owner?.transform;

        public override string name
        {
            get { return owner?.name; }
            set { if (owner != null) owner.name = value; }
        }

        public string tag
        {
            get { return owner.tag; }
            set { owner.tag = value; }
        }

        public bool CompareTag(string value) => owner.tag == value;

        public T GetComponent<T>() => owner.GetComponent<T>();

        public Component GetComponent(Type type) => owner.GetComponent(type);

        public bool TryGetComponent<T>(out T component) => owner.TryGetComponent(out component);

        public T[] GetComponents<T>() => owner.GetComponents<T>();

        public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();

        public T GetComponentInChildren<T>(bool includeInactive) => owner.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>() => owner.GetComponentsInChildren<T>();

        public T[] GetComponentsInChildren<T>(bool includeInactive) => owner.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();

        public T[] GetComponentsInParent<T>(bool includeInactive = false) => owner.GetComponentsInParent<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value)
                    return;
                enabledFlag = value;
                Engine.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled => enabledFlag && owner != null && owner.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutine(routine);

        public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutine(this, routine);

        public void StopAllCoroutines() => Engine.StopAllCoroutines(this);

        public void Invoke(string methodName, float time) => Engine.Invoke(this, methodName, time);

        public void CancelInvoke() => Engine.CancelInvoke(this);

        public bool IsInvoking(string methodName) => Engine.IsInvoking(this, methodName);

        public static void print(object message) => Debug.Log(message);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            // This stub names the new instance after its type, unlike Unity, which leaves the name
            // of a ScriptableObject made this way empty.
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = type.Name;
            Engine.FillAsset(so);
            Engine.CallMessage(so, "Awake");
            Engine.CallMessage(so, "OnEnable");
            return so;
        }
    }
}
