// Stand-in for Unity's UnityEngine.GameObject: components, active state, tag and layer, the
// GetComponent family, SendMessage, and Find by name, path or tag among the active objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeFlag = true;
        /// <summary>
        /// Not Unity's: once set, scene reports "DontDestroyOnLoad" in place of sceneName.
        /// </summary>
        internal bool keptOnLoad;
        /// <summary>
        /// Not Unity's: the scene the object was made in, which is the scene the host is building
        /// if there is one, else the active scene.
        /// </summary>
        internal readonly string sceneName = Host.buildingScene ?? SceneManagement.SceneManager.GetActiveScene().name;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, new Type[0]) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = new Transform { owner = this };
            this.components.Add(transform);
            Host.AddRoot(this);
            foreach (var type in components) AddComponent(type);
        }

        public Transform transform { get; internal set; }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted here, unlike Unity, which throws when the tag is not defined in
        /// the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf { get { return activeFlag; } }
        public bool activeInHierarchy { get { return activeFlag && !destroyed && (transform.parentTransform == null || transform.parentTransform.gameObject.activeInHierarchy); } }
        public SceneManagement.Scene scene { get { return new SceneManagement.Scene(keptOnLoad ? "DontDestroyOnLoad" : sceneName); } }

        public void SetActive(bool value)
        {
            if (activeFlag == value) return;
            bool was = activeInHierarchy;
            activeFlag = value;
            Host.ActiveChanged(this, was);
        }

        /// <summary>
        /// A plain comparison here: an undefined tag gives false, where Unity logs an error.
        /// </summary>
        public bool CompareTag(string tag) { return this.tag == tag; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        /// <summary>A new component of the type. Unity makes one whose constructors all take arguments
        /// without running them: the nearest base type's parameterless constructor sets up the rest.</summary>
        static Component NewComponent(Type type)
        {
            const System.Reflection.BindingFlags any = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
            if (type.GetConstructor(any, null, Type.EmptyTypes, null) != null) return (Component)Activator.CreateInstance(type, true);
            var component = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            var baseType = type.BaseType;
            while (baseType.GetConstructor(any, null, Type.EmptyTypes, null) == null) baseType = baseType.BaseType;
            baseType.GetConstructor(any, null, Type.EmptyTypes, null).Invoke(component, null);
            return (Component)component;
        }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type) && type.IsInstanceOfType(transform)) return transform;
            var component = NewComponent(type);
            if (component is Transform t)
            {
                // A RectTransform takes the place of the plain Transform, keeping its place in the tree.
                t.owner = this;
                var old = transform;
                t.localPosition = old.localPosition; t.localRotation = old.localRotation; t.localScale = old.localScale;
                t.parentTransform = old.parentTransform;
                if (old.parentTransform != null) old.parentTransform.children[old.parentTransform.children.IndexOf(old)] = t;
                else { Host.RemoveRoot(this); }
                foreach (var child in old.children) { child.parentTransform = t; t.children.Add(child); }
                components[0] = t;
                transform = t;
                if (t.parentTransform == null) Host.AddRoot(this);
                return t;
            }
            return Attach(component);
        }

        internal Component Attach(Component component)
        {
            component.owner = this;
            components.Add(component);
            Host.ComponentAdded(component);
            return component;
        }

        static bool Usable(Component c) { return c != null && !c.destroyed; }

        public T GetComponent<T>() { foreach (var c in components) if (Usable(c) && c is T found) return found; return default(T); }

        public Component GetComponent(Type type) { return components.FirstOrDefault(c => Usable(c) && type.IsInstanceOfType(c)); }

        public Component GetComponent(string type) { return components.FirstOrDefault(c => Usable(c) && c.GetType().Name == type); }

        public T[] GetComponents<T>() { return components.Where(Usable).OfType<T>().ToArray(); }

        internal IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var child in transform.children.ToArray())
                foreach (var go in child.gameObject.SelfAndDescendants(includeInactive)) yield return go;
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return SelfAndDescendants(includeInactive).SelectMany(go => go.GetComponents<T>()).ToArray();
        }

        public T GetComponentInParent<T>() { return GetComponentsInParent<T>(false).FirstOrDefault(); }

        public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            var found = new List<T>();
            for (var t = transform; t != null; t = t.parentTransform)
                if (includeInactive || t.gameObject.activeInHierarchy) found.AddRange(t.gameObject.GetComponents<T>());
            return found.ToArray();
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Host.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (var go in SelfAndDescendants(false).ToArray()) received |= Host.Send(go, methodName, parameter);
            if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            for (var t = transform; t != null; t = t.parentTransform) received |= Host.Send(t.gameObject, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessageUpwards " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            if (name.StartsWith("/")) name = name.Substring(1);
            int slash = name.IndexOf('/');
            foreach (var go in Host.AllGameObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (slash < 0 && go.name == name) return go;
                if (slash >= 0 && go.name == name.Substring(0, slash))
                {
                    var found = go.transform.Find(name.Substring(slash + 1));
                    if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
                }
            }
            return null;
        }


        public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }

        /// <summary>
        /// An undefined tag gives an empty array here, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Host.AllGameObjects().Where(go => go.activeInHierarchy && go.tag == tag).ToArray();
        }
    }
}
