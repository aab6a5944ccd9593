// Stand-in for the Unity engine (not rebuilt): builds prefabs from the JSON form of Resources/<path>.json
// ({ "name", "active", "components": [ { "type", "fields" } ], "children": [ ... ] }).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	internal static class PrefabJson
	{
		static Dictionary<string, Type> s_Types;
		static int s_Assemblies;

		// A class by full name, or by plain name (the global namespace first).
		internal static Type FindType(string name)
		{
			Assembly[] all = AppDomain.CurrentDomain.GetAssemblies();
			if (s_Types == null || s_Assemblies != all.Length)
			{
				s_Assemblies = all.Length;
				s_Types = new Dictionary<string, Type>();
				foreach (Assembly a in all)
				{
					Type[] types;
					try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
					foreach (Type t in types.Where(t => t.IsClass && !t.IsGenericTypeDefinition && !t.IsNested))
					{
						s_Types[t.FullName] = t;
						if (t.Namespace == null || !s_Types.ContainsKey(t.Name)) s_Types[t.Name] = t;
					}
				}
			}
			return s_Types.TryGetValue(name, out Type found) ? found : null;
		}

		internal static GameObject Build(JsonElement json, string defaultName, Action<GameObject> onRoot)
		{
			var fills = new List<Action>();
			GameObject root = null;
			GameObject Make(JsonElement e, Transform parent)
			{
				var go = new GameObject(e.TryGetProperty("name", out JsonElement n) ? n.GetString() : defaultName, true);
				if (root == null) { root = go; onRoot(go); }
				if (e.TryGetProperty("active", out JsonElement a)) go.m_ActiveSelf = a.GetBoolean();
				if (parent != null) go.transform.SetParent(parent, false);
				if (e.TryGetProperty("components", out JsonElement comps))
					foreach (JsonElement c in comps.EnumerateArray())
					{
						string typeName = c.GetProperty("type").GetString();
						Type t = FindType(typeName);
						if (t == null || !typeof(Component).IsAssignableFrom(t)) { Debug.LogWarning("Prefab " + defaultName + ": no component class " + typeName); continue; }
						Component comp = t == typeof(Transform) ? go.transform : go.AddComponent(t);
						if (c.TryGetProperty("fields", out JsonElement fields)) fills.Add(() => SetFields(comp, fields, root));
					}
				if (e.TryGetProperty("children", out JsonElement children))
					foreach (JsonElement child in children.EnumerateArray()) Make(child, go.transform);
				return go;
			}
			Make(json, null);
			foreach (Action fill in fills) fill();
			return root;
		}

		internal static void SetFields(object target, JsonElement fields, GameObject root)
		{
			foreach (JsonProperty p in fields.EnumerateObject())
			{
				FieldInfo f = null;
				for (Type t = target.GetType(); t != null && f == null; t = t.BaseType)
					f = t.GetField(p.Name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				PropertyInfo prop = f == null ? target.GetType().GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) : null;
				if (f == null && prop?.SetMethod == null) { Debug.LogWarning("Prefab data: " + target.GetType().Name + " has no field " + p.Name); continue; }
				try
				{
					if (f != null) f.SetValue(target, Value(p.Value, f.FieldType, root));
					else prop.SetValue(target, Value(p.Value, prop.PropertyType, root));
				}
				catch (Exception e) { Debug.LogWarning("Prefab data: " + target.GetType().Name + "." + p.Name + ": " + e.Message); }
			}
			Cloner.FillSerialized(target, 0);
		}

		static object Value(JsonElement v, Type t, GameObject root)
		{
			if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
			Type under = Nullable.GetUnderlyingType(t);
			if (under != null) return Value(v, under, root);
			if (typeof(Object).IsAssignableFrom(t))
			{
				string s = v.GetString();
				bool inGo = t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t);
				Object o = s.StartsWith("res:") ? Resources.Load(s.Substring(4), inGo ? typeof(GameObject) : t)
					: root == null ? null : s == "/" ? root : root.transform.Find(s.TrimStart('/'))?.gameObject;
				return typeof(Component).IsAssignableFrom(t) ? (o as GameObject)?.GetComponent(t) : o;
			}
			if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
			if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt64());
			if (t == typeof(bool)) return v.ValueKind == JsonValueKind.String ? bool.Parse(v.GetString()) : v.GetBoolean();
			if (t.IsPrimitive || t == typeof(decimal))
				return Convert.ChangeType(decimal.Parse(v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText(), NumberStyles.Float, CultureInfo.InvariantCulture), t, CultureInfo.InvariantCulture);
			if (t.IsArray)
			{
				JsonElement[] items = v.EnumerateArray().ToArray();
				Array arr = Array.CreateInstance(t.GetElementType(), items.Length);
				for (int i = 0; i < items.Length; i++) arr.SetValue(Value(items[i], t.GetElementType(), root), i);
				return arr;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(t);
				foreach (JsonElement item in v.EnumerateArray()) list.Add(Value(item, t.GetGenericArguments()[0], root));
				return list;
			}
			object obj = Cloner.Create(t);
			SetFields(obj, v, root);
			return obj;
		}
	}
}
