// Not Unity's: the copy that Object.Instantiate makes. A game object is copied with its children
// and components; a component's serialized fields (public or [SerializeField]; every field of the
// stand-in's own engine components) are copied, and references into the copied hierarchy point
// into the copy. Lists, arrays and [Serializable] classes are copied by value, as Unity serializes them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<Object, Object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<Object, Object>();
            var cloneGo = CopyTree(sourceGo, map);
            cloneGo.name = sourceGo.name + "(Clone)";
            var sourceT = sourceGo.transform;
            var cloneT = cloneGo.transform;
            cloneT.localPosition = sourceT.localPosition;
            cloneT.localRotation = sourceT.localRotation;
            cloneT.localScale = sourceT.localScale;
            if (parent != null)
            {
                Host.RemoveRoot(cloneGo);
                cloneT.parentTransform = parent;
                parent.children.Add(cloneT);
                if (worldSpace && position == null)
                {
                    cloneT.position = sourceT.position;
                    cloneT.rotation = sourceT.rotation;
                }
            }
            if (position != null) cloneT.position = position.Value;
            if (rotation != null) cloneT.rotation = rotation.Value;

            foreach (var pair in map)
                if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);

            // The copy wakes like a newly loaded object: Awake and OnEnable where it is active.
            foreach (var go in AllOf(cloneGo))
                foreach (var c in go.components.ToArray())
                    if (!(c is Transform) && go.activeInHierarchy) Host.ComponentAdded(c);

            return map[original];
        }

        static IEnumerable<GameObject> AllOf(GameObject go)
        {
            yield return go;
            foreach (var child in go.transform.children.ToArray()) foreach (var g in AllOf(child.gameObject)) yield return g;
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            go.activeFlag = source.activeFlag;
            map[source] = go;
            for (int i = 0; i < source.components.Count; i++)
            {
                var c = source.components[i];
                if (c.destroyed) continue;
                if (i == 0)
                {
                    if (c.GetType() != typeof(Transform)) go.AddComponent(c.GetType());
                    CopyFields(c, go.transform, map, true);
                    map[c] = go.transform;
                    continue;
                }
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.owner = go;
                go.components.Add(copy);
                // Sets the flag without calling the host, so the copy gets no OnEnable or
                // OnDisable until the wake-up loop below.
                if (c is Behaviour b) ((Behaviour)copy).SetEnabledSilently(b.enabled);
                map[c] = copy;
            }
            foreach (var child in source.transform.children)
            {
                var childCopy = CopyTree(child.gameObject, map);
                Host.RemoveRoot(childCopy);
                childCopy.transform.parentTransform = go.transform;
                go.transform.children.Add(childCopy.transform);
                childCopy.transform.localPosition = child.localPosition;
                childCopy.transform.localRotation = child.localRotation;
                childCopy.transform.localScale = child.localScale;
            }
            return go;
        }

        static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

        static IEnumerable<FieldInfo> Fields(Type type, bool allFields)
        {
            for (var t = type; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly && !IsEngineType(t)) continue;
                    if (allFields || IsEngineType(t) || f.IsPublic || f.IsDefined(typeof(SerializeField), false)) yield return f;
                }
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map, bool transformOnly = false)
        {
            foreach (var f in Fields(source.GetType(), false))
            {
                if (transformOnly && (f.Name.Contains("children") || f.Name.Contains("parentTransform"))) continue;
                f.SetValue(target, CopyValue(f.GetValue(source), f.FieldType, map));
            }
        }

        static object CopyValue(object value, Type declared, Dictionary<Object, Object> map)
        {
            if (value == null) return null;
            var obj = value as Object;
            if (obj != null) { Object mapped; return map.TryGetValue(obj, out mapped) ? mapped : obj; }
            var type = value.GetType();
            // A delegate is shared with the copy here, whereas Unity does not serialize delegates,
            // so its copy keeps the value its constructor gives.
            if (type.IsPrimitive || type.IsEnum || value is string || value is Delegate || value is MemberInfo) return value;
            if (type.IsArray)
            {
                var source = (Array)value;
                var copy = Array.CreateInstance(type.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++) copy.SetValue(CopyValue(source.GetValue(i), type.GetElementType(), map), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value) copy.Add(CopyValue(item, type.GetGenericArguments()[0], map));
                return copy;
            }
            // An object of a class that is not [Serializable] is shared with the copy here,
            // whereas Unity does not serialize it, so its copy keeps the value its constructor
            // gives.
            if (type.IsValueType || !type.IsSerializable && !IsEngineType(type)) return value;
            var clone = Activator.CreateInstance(type, true);
            CopyFields(value, clone, map);
            return clone;
        }
    }
}
