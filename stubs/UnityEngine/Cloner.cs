// Stand-in for Unity's Object.Instantiate: copies a GameObject hierarchy with its components and
// points every serialised reference that leads inside the copy at the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    static class Cloner
    {
        public static Object Clone(Object original, Transform parent)
        {
            var source = original as GameObject ?? (original as Component)?.gameObject;
            // Any other Object, such as a Material or a Sprite, throws here, whereas Unity's
            // Instantiate copies it.
            if (source == null)
                throw new ArgumentException("Only GameObjects and components can be instantiated in this stand-in.");

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var copy = CopyTree(source.transform, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component from && !(from is Transform))
                    CopyFields(from, (Component)pair.Value, map, from.GetType().Assembly == typeof(Cloner).Assembly);

            copy.name += "(Clone)";
            copy.transform.SetParent(parent, false);
            PlayerLoop.WakeTree(copy);
            return original is GameObject ? copy : (Object)map[original];
        }

        static GameObject CopyTree(Transform from, Dictionary<object, object> map)
        {
            var go = new GameObject(from.gameObject.name, from is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            go.active = from.gameObject.active;
            var to = go.transform;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            if (from is RectTransform rect)
                ((RectTransform)to).sizeDelta = rect.sizeDelta;
            map[from.gameObject] = go;
            map[from] = to;
            foreach (var component in from.gameObject.components.Where(c => !(c is Transform)))
            {
                var clone = (Component)Activator.CreateInstance(component.GetType(), true);
                go.Attach(clone);
                if (component is Behaviour behaviour)
                    ((Behaviour)clone).enabled = behaviour.enabled;
                map[component] = clone;
            }
            foreach (var child in from.children)
                CopyTree(child, map).transform.SetParent(to, false);
            return go;
        }

        /// <summary>Engine components copy all their state; scripts copy what Unity serialises.</summary>
        static void CopyFields(object from, object to, Dictionary<object, object> map, bool all)
        {
            for (var type = from.GetType(); type != null && type != typeof(Behaviour) && type != typeof(Component) && type != typeof(object); type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Readonly fields of scripts pass this test and are copied. Unity does not
                    // serialise readonly fields, so in Unity a clone's readonly field keeps the
                    // value its own constructor gave it.
                    bool serialised = all || (field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsNotSerialized;
                    if (serialised && TryCopy(field.GetValue(from), field.FieldType, map, all, out var value))
                        field.SetValue(to, value);
                }
        }

        static bool TryCopy(object value, Type type, Dictionary<object, object> map, bool all, out object copy)
        {
            copy = value;
            if (value == null || value is string || value.GetType().IsValueType)
                return true;
            if (value is Object o)
            {
                copy = map.TryGetValue(o, out var mapped) ? mapped : o;
                return true;
            }
            if (value is Array array)
            {
                var result = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    if (TryCopy(array.GetValue(i), null, map, all, out var item))
                        result.SetValue(item, i);
                copy = result;
                return true;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var result = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list)
                    if (TryCopy(item, null, map, all, out var itemCopy))
                        result.Add(itemCopy);
                copy = result;
                return true;
            }
            if (value.GetType().IsDefined(typeof(SerializableAttribute), false) && !(value is Delegate))
            {
                copy = RuntimeHelpers.GetUninitializedObject(value.GetType());
                CopyFields(value, copy, map, all);
                return true;
            }
            return all;
        }
    }
}
