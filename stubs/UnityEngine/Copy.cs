// Stand-in for Unity's serialized copy behind Instantiate (not a Unity class): the serialized fields
// (public, or [SerializeField]) are copied, references into the cloned tree point at the clones, and
// [Serializable] classes, arrays and lists are copied deeply; other fields keep their initial values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine.StandIn
{
    internal static class Copy
    {
        public static Object Shallow(Object original)
        {
            // No constructor or field initializer runs for the clone, so any field that is not
            // copied stays zero or null. Unity constructs the new object before filling in its
            // serialized fields.
            Object clone = (Object)RuntimeHelpers.GetUninitializedObject(original.GetType());
            Fields(original, clone, new Dictionary<object, object>());
            clone.name = original.name + "(Clone)";
            return clone;
        }

        static IEnumerable<FieldInfo> Serialized(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic && !f.IsNotSerialized) || f.IsDefined(typeof(SerializeField)))
                        if (!typeof(Delegate).IsAssignableFrom(f.FieldType) && !f.IsInitOnly)
                            yield return f;
        }

        /// <summary>What Unity's deserializing gives a new component: serialized strings, arrays, lists and [Serializable] classes are never null.</summary>
        public static void InitSerialized(object target, int depth = 0)
        {
            foreach (FieldInfo f in Serialized(target.GetType()))
            {
                if (f.GetValue(target) != null) continue;
                Type type = f.FieldType;
                if (type == typeof(string)) f.SetValue(target, "");
                else if (type.IsArray) f.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(type));
                else if (depth < 7 && !type.IsAbstract && !type.IsInterface && !typeof(Object).IsAssignableFrom(type)
                    && type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null)
                {
                    object value = Activator.CreateInstance(type);
                    InitSerialized(value, depth + 1);
                    f.SetValue(target, value);
                }
            }
        }

        public static void Fields(object from, object to, Dictionary<object, object> map)
        {
            if (from is Transform a && to is Transform b)
            {
                b.localPosition = a.localPosition;
                b.localRotation = a.localRotation;
                b.localScale = a.localScale;
            }
            if (from is Behaviour fb && to is Behaviour tb) tb.enabledValue = fb.enabledValue;
            foreach (FieldInfo f in Serialized(from.GetType()))
            {
                if (!Copyable(f.FieldType)) continue;
                f.SetValue(to, Value(f.GetValue(from), map, 0));
            }
        }

        static bool Copyable(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsValueType) return true;
            if (typeof(Object).IsAssignableFrom(type) || type.IsArray) return true;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return true;
            return type.IsDefined(typeof(SerializableAttribute), false);
        }

        static object Value(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum) return value;
            if (value is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
            if (depth > 8 || value is Delegate) return value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Value(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Value(item, map, depth + 1));
                return copy;
            }
            Type type = value.GetType();
            if (!type.IsDefined(typeof(SerializableAttribute), false) || type.IsValueType && type.IsPrimitive) return value;
            // The copy takes the runtime type of the value, not the field's declared type. Unity's
            // plain serialization stores a nested class by its declared type.
            object clone = RuntimeHelpers.GetUninitializedObject(type);
            // Every field of a nested [Serializable] object is copied, including private fields
            // without [SerializeField]. Unity copies only serialized fields.
            foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !typeof(Delegate).IsAssignableFrom(f.FieldType)))
                f.SetValue(clone, Value(f.GetValue(value), map, depth + 1));
            return clone;
        }
    }
}
