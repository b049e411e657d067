// Stand-in for Unity's Object.Instantiate copying (engine core): clones a hierarchy and copies serialized fields, remapping references that point inside the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const int MaxDepth = 10;
        static readonly Assembly s_CoreAssembly = typeof(Object).Assembly;

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Pose? pose)
        {
            if ((object)original == null || original.m_Destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject;
            if (original is Component comp) srcGo = comp.gameObject;
            if ((object)srcGo == null) return CloneAsset(original);

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            Engine.s_Suspend++;
            GameObject root;
            try
            {
                root = CopyObject(srcGo, null, map, pairs);
                root.name = srcGo.name + "(Clone)";
                foreach (KeyValuePair<Component, Component> p in pairs) CopyComponent(p.Key, p.Value, map);

                Transform src = srcGo.transform;
                Transform t = root.transform;
                if ((object)parent != null && !parent.m_Destroyed)
                {
                    t.m_Parent = parent;
                    parent.m_Children.Add(t);
                }
                if (pose.HasValue)
                {
                    t.position = pose.Value.position;
                    t.rotation = pose.Value.rotation;
                }
                else if ((object)t.m_Parent == null || worldSpace)
                {
                    t.position = src.position;
                    t.rotation = src.rotation;
                    if ((object)t.m_Parent != null)
                    {
                        Vector3 ls = src.lossyScale, ps = t.m_Parent.lossyScale;
                        t.m_LocalScale = new Vector3(ps.x == 0f ? 0f : ls.x / ps.x, ps.y == 0f ? 0f : ls.y / ps.y, ps.z == 0f ? 0f : ls.z / ps.z);
                    }
                }
            }
            finally
            {
                Engine.s_Suspend--;
            }
            if (root.isLive) Engine.WakeUp(root);
            return map[original];
        }

        static GameObject CopyObject(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject dst = src.transform is RectTransform ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
            dst.m_ActiveSelf = src.m_ActiveSelf;
            dst.tag = src.tag;
            dst.layer = src.layer;
            dst.isStatic = src.isStatic;
            map[src] = dst;
            Transform st = src.transform, dt = dst.transform;
            dt.m_LocalPosition = st.m_LocalPosition;
            dt.m_LocalRotation = st.m_LocalRotation;
            dt.m_LocalScale = st.m_LocalScale;
            map[st] = dt;
            pairs.Add(new KeyValuePair<Component, Component>(st, dt));
            if ((object)parent != null)
            {
                dt.m_Parent = parent;
                parent.m_Children.Add(dt);
            }
            foreach (Component c in src.m_Components.ToArray())
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = dst;
                dst.m_Components.Add(copy);
                if (copy is MonoBehaviour mb) Engine.s_Behaviours.Add(mb);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform ch in st.m_Children.ToArray()) CopyObject(ch.gameObject, dt, map, pairs);
            return dst;
        }

        static void CopyComponent(Component src, Component dst, Dictionary<Object, Object> map)
        {
            if (src is Behaviour sb) ((Behaviour)dst).m_Enabled = sb.m_Enabled;
            for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Transform); t = t.BaseType)
            {
                CopyDeclaredFields(t, src, dst, map, 0);
            }
        }

        static Object CloneAsset(Object original)
        {
            Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            map[original] = copy;
            for (Type t = original.GetType(); t != null && t != typeof(Object) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                CopyDeclaredFields(t, original, copy, map, 0);
            }
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static void CopyDeclaredFields(Type t, object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (!IsCopied(t, f)) continue;
                f.SetValue(dst, CopyValue(f.GetValue(src), map, depth + 1));
            }
        }

        // Unity's rule for game types; the engine's own (stand-in) types keep their whole state.
        static bool IsCopied(Type declaring, FieldInfo f)
        {
            if (f.IsStatic || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (declaring.Assembly == s_CoreAssembly) return !f.IsInitOnly;
            if (f.IsInitOnly) return false;
            // Only SerializeField is looked for here, so a private field marked SerializeReference
            // is not copied in this stub, while Unity copies it.
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) return false;
            return IsSerializable(f.FieldType, 0);
        }

        static bool IsSerializable(Type type, int depth)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(type)) return true;
            if (depth == 0 && type.IsArray && type.GetArrayRank() == 1) return IsSerializable(type.GetElementType(), 1);
            if (depth == 0 && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(type.GetGenericArguments()[0], 1);
            // Interface and abstract field types are never copied in this stub, even when the
            // field is marked SerializeReference; Unity copies such fields and keeps the runtime
            // type of the value they hold.
            if (type.IsArray || type.IsInterface || type.IsAbstract || typeof(Delegate).IsAssignableFrom(type)) return false;
            if (type.Namespace != null && type.Namespace.StartsWith("System")) return false;
            return type.Assembly == s_CoreAssembly || type.IsSerializable;
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            // A null value stays null in the clone here. Unity cannot store null for a field of a
            // serializable class, array or list type, so its clone holds a new default instance or
            // an empty collection there instead.
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            Type type = v.GetType();
            if (type.IsPrimitive || type.IsEnum || v is string || v is decimal) return v;
            if (depth > MaxDepth) return type.IsValueType ? v : null;
            if (v is Delegate d)
            {
                if (d.Target is Object target && map.TryGetValue(target, out Object mappedTarget) && d.GetInvocationList().Length == 1)
                {
                    return Delegate.CreateDelegate(type, mappedTarget, d.Method, false) ?? d;
                }
                return d;
            }
            if (v is Array arr)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object e in (IList)v) list.Add(CopyValue(e, map, depth + 1));
                return list;
            }
            if (v is IDictionary dict && type.GetConstructor(Type.EmptyTypes) != null)
            {
                IDictionary copy = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry e in dict) copy[e.Key] = CopyValue(e.Value, map, depth + 1);
                return copy;
            }
            bool core = type.Assembly == s_CoreAssembly;
            if (!core && !type.IsSerializable) return v;
            if (type.IsValueType && core && type.Namespace == "UnityEngine") return v;
            if (type.FullName.StartsWith("System.")) return v;
            object dst = type.IsValueType ? Activator.CreateInstance(type) : CreateInstance(type);
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                CopyDeclaredFields(t, v, dst, map, depth);
            }
            return dst;
        }

        static object CreateInstance(Type type)
        {
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
        }
    }
}
