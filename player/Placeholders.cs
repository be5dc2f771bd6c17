using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>
        /// Fills each serialized field of a Unity-object type that the scene leaves empty with a blank
        /// placeholder, as the scene's own objects would fill it: a child object for a GameObject or
        /// a component (with its own empty fields filled too; under a UI object, a UI object), a blank
        /// asset for the rest. Arrays and lists keep the length the scene gave them; their empty
        /// entries are filled the same way.
        /// </summary>
        public static void FillPlaceholders(GameObject root) => Fill(root, 0);

        static void Fill(GameObject root, int depth)
        {
            foreach (MonoBehaviour behaviour in root.GetComponentsInChildren<MonoBehaviour>(true).ToList())
                FillFields(behaviour, depth);
        }

        static void FillFields(MonoBehaviour behaviour, int depth)
        {
            for (Type type = behaviour.GetType(); type != null && type.Assembly != typeof(MonoBehaviour).Assembly; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!(field.IsPublic && !field.IsNotSerialized) && !field.IsDefined(typeof(SerializeField))) continue;
                    object value = field.GetValue(behaviour);
                    if (value is IList list && !(value is string))
                    {
                        Type element = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType.GetGenericArguments().FirstOrDefault();
                        for (int i = 0; i < list.Count; i++)
                            if (list[i] == null || (list[i] is UnityEngine.Object o && o == null))
                                list[i] = Placeholder(element, field.Name + i, behaviour, depth);
                    }
                    else if (value == null && typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType))
                    {
                        field.SetValue(behaviour, Placeholder(field.FieldType, field.Name, behaviour, depth));
                    }
                }
            }
        }

        static object Placeholder(Type type, string name, MonoBehaviour owner, int depth)
        {
            if (type != null && type.IsAbstract)
                type = type.Assembly.GetTypes().Where(t => type.IsAssignableFrom(t) && !t.IsAbstract).OrderBy(t => t.Name).FirstOrDefault();
            if (type == null || !typeof(UnityEngine.Object).IsAssignableFrom(type) || depth > 3) return null;
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                bool isTransform = typeof(Transform).IsAssignableFrom(type);
                GameObject child = isTransform ? new GameObject(name, type)
                    : owner.transform is RectTransform ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
                child.transform.SetParent(owner.transform, false);
                Component component = type == typeof(GameObject) || isTransform ? child.transform : child.AddComponent(type);
                Fill(child, depth + 1);
                return type == typeof(GameObject) ? child : (object)component;
            }
            if (type.GetConstructor(Type.EmptyTypes) == null) return null;
            UnityEngine.Object blank = (UnityEngine.Object)Activator.CreateInstance(type);
            blank.name = name;
            return blank;
        }
    }
}
