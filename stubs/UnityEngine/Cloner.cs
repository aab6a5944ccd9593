// Stand-in for the Unity engine (not rebuilt): Instantiate's deep copy of objects and their serialised fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
		static readonly Type[] s_Bases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(GameObject), typeof(object), typeof(ValueType) };
		static readonly object Skip = new object();

		static bool BuiltIn(Type t) { return t.Namespace != null && t.Namespace.StartsWith("UnityEngine"); }

		// The fields Unity would serialise: public or [SerializeField], not static/readonly/[NonSerialized]/delegates;
		// every field of an engine stand-in type (their state is native in Unity).
		internal static FieldInfo[] SerializedFields(Type type)
		{
			lock (s_Fields)
			{
				if (s_Fields.TryGetValue(type, out FieldInfo[] found)) return found;
				var list = new List<FieldInfo>();
				for (Type t = type; t != null && !s_Bases.Contains(t); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
						if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && !typeof(Delegate).IsAssignableFrom(f.FieldType)
							&& (f.IsPublic || f.IsDefined(typeof(SerializeField), true) || BuiltIn(t)))
							list.Add(f);
				return s_Fields[type] = list.ToArray();
			}
		}

		internal static object Create(Type t)
		{
			return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
		}

		internal static bool IsSerializableClass(Type t)
		{
			return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsPrimitive && (t.Namespace == null || !t.Namespace.StartsWith("System"));
		}

		// Unity's serialiser leaves no serialised string, array, list or [Serializable] class field of a script null.
		internal static void FillSerialized(object obj, int depth)
		{
			if (depth > 7) return;
			foreach (FieldInfo f in SerializedFields(obj.GetType()))
			{
				Type t = f.FieldType;
				object v = f.GetValue(obj);
				if (BuiltIn(f.DeclaringType) || typeof(Object).IsAssignableFrom(t)) continue;
				if (v == null)
				{
					if (t == typeof(string)) v = "";
					else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
					else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(t);
					else if (!t.IsAbstract && !t.IsInterface && !t.IsGenericType && IsSerializableClass(t)) v = Create(t);
					else continue;
					f.SetValue(obj, v);
				}
				if (v is IList list) { foreach (object e in list) if (e != null && !e.GetType().IsValueType && !(e is Object) && IsSerializableClass(e.GetType())) FillSerialized(e, depth + 1); }
				else if (!t.IsValueType && !(v is string) && IsSerializableClass(v.GetType())) FillSerialized(v, depth + 1);
			}
		}

		internal static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
		{
			foreach (FieldInfo f in SerializedFields(from.GetType()))
			{
				object v = CopyValue(f.GetValue(from), map, depth);
				if (v != Skip) f.SetValue(to, v);
				else if (BuiltIn(f.DeclaringType)) f.SetValue(to, f.GetValue(from));
			}
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
			if (depth > 10) return Skip;
			if (v is Array a && a.Rank == 1)
			{
				Array r = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) { object e = CopyValue(a.GetValue(i), map, depth + 1); r.SetValue(e == Skip ? null : e, i); }
				return r;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var r = (IList)Activator.CreateInstance(t);
				foreach (object x in (IList)v) { object e = CopyValue(x, map, depth + 1); r.Add(e == Skip ? null : e); }
				return r;
			}
			if (!IsSerializableClass(t)) return t.IsValueType ? v : Skip;
			object copy = t.IsValueType ? v : Create(t);
			CopyFields(v, copy, map, depth + 1);
			return copy;
		}

		internal static Object Clone(Object original, Transform parent, (Vector3 pos, Quaternion rot)? at)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var map = new Dictionary<Object, Object>();
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null)
			{
				Object c = original.Copy();
				c.name = original.name + "(Clone)";
				CopyFields(original, c, map, 0);
				return c;
			}
			GameObject root = CopyTree(src, map);
			foreach (var pair in map.ToArray())
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map, 0);
			root.name = src.name + "(Clone)";
			if (at != null) { root.transform.localPosition = at.Value.pos; root.transform.localRotation = at.Value.rot; }
			if (parent != null) root.transform.SetParent(parent, false);
			if (root.m_Prefab) { Engine.SetPrefab(root, false); root.Refresh(); }
			return map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name, true) { layer = src.layer, m_ActiveSelf = src.m_ActiveSelf, hideFlags = src.hideFlags };
			Transform st = src.transform, t = go.transform;
			t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
			map[src] = go;
			map[st] = t;
			foreach (Component c in src.m_Components)
			{
				if (c is Transform) continue;
				var copy = (Component)Create(c.GetType());
				copy.m_GameObject = go;
				if (c is Behaviour b) ((Behaviour)copy).enabled = b.enabled;
				go.m_Components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in st.m_Children) CopyTree(child.gameObject, map).transform.SetParent(t, false);
			return go;
		}
	}
}
