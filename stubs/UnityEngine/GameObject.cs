// Stand-in for the Unity engine (not rebuilt): GameObject (components, active state, hierarchy, messages).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		internal bool m_Prefab;
		internal bool m_KeepOnLoad;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		internal GameObject(string name, bool prefab)
		{
			this.name = name;
			m_Prefab = prefab;
			transform = new Transform();
			transform.m_GameObject = this;
			m_Components.Add(transform);
			if (!prefab) Engine.s_Objects.Add(this);
		}

		public Transform transform { get; }
		public GameObject gameObject { get { return this; } }
		public int layer { get; set; }

		public bool activeSelf { get { return m_ActiveSelf; } }
		// active chain ignoring that a prefab template is never live in the scene
		internal bool ActiveChain { get { return m_ActiveSelf && (transform.m_Parent == null || transform.m_Parent.gameObject.ActiveChain); } }
		public bool activeInHierarchy { get { return !m_Prefab && !m_Destroyed && ActiveChain; } }

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			m_ActiveSelf = value;
			Refresh();
		}

		// Calls Awake/OnEnable/OnDisable on the behaviours of this subtree whose state has changed.
		internal void Refresh()
		{
			foreach (Component c in m_Components.ToArray()) (c as Behaviour)?.Refresh();
			foreach (Transform t in transform.m_Children.ToArray()) t.gameObject.Refresh();
		}

		public static GameObject Find(string name)
		{
			bool rooted = name.StartsWith("/");
			string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
			foreach (GameObject go in Engine.s_Objects.ToArray())
			{
				if (go.name != parts[0] || !go.activeInHierarchy || (rooted && go.transform.m_Parent != null)) continue;
				GameObject hit = parts.Length == 1 ? go : go.transform.Find(parts[1])?.gameObject;
				if (hit != null && hit.activeInHierarchy) return hit;
			}
			return null;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (type == typeof(MonoBehaviour)) { Debug.LogError("AddComponent: the bare MonoBehaviour is no script and can't be added"); return null; }
			foreach (object r in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var f in r.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (f.GetValue(r) is Type need && GetComponent(need) == null) AddComponent(need);
			var c = (Component)Activator.CreateInstance(type, true);
			Cloner.FillSerialized(c, 0);
			c.m_GameObject = this;
			m_Components.Add(c);
			(c as Behaviour)?.Refresh();
			return c;
		}

		internal void Collect(Type type, bool children, bool parents, bool inactive, bool first, List<Component> into)
		{
			if (inactive || !(children || parents) || ActiveChain)
				foreach (Component c in m_Components)
					if (type.IsInstanceOfType(c)) { into.Add(c); if (first) return; }
			if (children)
				foreach (Transform t in transform.m_Children)
				{
					t.gameObject.Collect(type, true, false, inactive, first, into);
					if (first && into.Count > 0) return;
				}
			if (parents && transform.m_Parent != null) transform.m_Parent.gameObject.Collect(type, false, true, inactive, first, into);
		}
		Component One(Type type, bool children, bool parents, bool inactive)
		{
			var l = new List<Component>();
			Collect(type, children, parents, inactive, true, l);
			return l.FirstOrDefault();
		}
		T[] All<T>(Type type, bool children, bool parents, bool inactive)
		{
			var l = new List<Component>();
			Collect(type, children, parents, inactive, false, l);
			return l.Cast<T>().ToArray();
		}

		public Component GetComponent(Type type) { return One(type, false, false, true); }
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public T[] GetComponents<T>() { return All<T>(typeof(T), false, false, true); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return (T)(object)One(typeof(T), true, false, includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return All<T>(typeof(T), true, false, includeInactive); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { result.Clear(); result.AddRange(GetComponentsInChildren<T>(includeInactive)); }
		public void GetComponentsInChildren<T>(List<T> result) { GetComponentsInChildren(false, result); }
		public T GetComponentInParent<T>() { return (T)(object)One(typeof(T), false, true, false); }

		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			foreach (Component c in m_Components.ToArray())
				if (c is MonoBehaviour mb && Engine.SendTo(mb, methodName, value)) received = true;
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}
}
