// Stand-in for the Unity engine (not rebuilt): the player loop and the hooks the host program drives it by.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		// Folder for PlayerPrefs, persistentDataPath and the caches.
		public static string DataPath = "./data";
		// Folder holding the Resources/ data (<path>.json prefabs, texts).
		public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		// Host name -> "127.0.0.1:port", so the game's fixed server names reach a local stand-in.
		public static readonly Dictionary<string, string> HostMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		public static SystemLanguage SystemLanguage = SystemLanguage.English;
		public static RuntimePlatform Platform = RuntimePlatform.LinuxPlayer;
		// A finger on the screen (mouse button 0 down), while the host holds it for a tap.
		public static bool Touching;

		internal static readonly List<GameObject> s_Objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		internal static readonly List<(Object obj, float time)> s_Destroy = new List<(Object, float)>();
		internal static readonly List<(MonoBehaviour owner, string method, float time)> s_Invokes = new List<(MonoBehaviour, string, float)>();
		internal static readonly List<(string name, bool additive, AsyncOperation op)> s_Loads = new List<(string, bool, AsyncOperation)>();
		static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
		static readonly Dictionary<(Type, string), MethodInfo[]> s_Methods = new Dictionary<(Type, string), MethodInfo[]>();

		// A scene: its builder makes the scene's objects when Application.LoadLevel* names it.
		public static void RegisterScene(string name, Action builder) { s_Scenes[name] = builder; }

		// Runs one frame of the given length: scene loads asked for, Start, Update, Invokes, coroutines,
		// LateUpdate, end-of-frame coroutines, then what Destroy marked.
		public static void RunFrame(float deltaSeconds)
		{
			Time.Advance(deltaSeconds);
			while (s_Loads.Count > 0)
			{
				var load = s_Loads[0];
				s_Loads.RemoveAt(0);
				LoadScene(load.name, load.additive);
				if (load.op != null) load.op.isDone = true;
			}
			s_Behaviours.RemoveAll(b => b.m_Destroyed);
			StartFresh();
			Each("Update");
			foreach (var inv in s_Invokes.ToArray())
				if (inv.time <= Time.time && s_Invokes.Remove(inv) && inv.owner) SendTo(inv.owner, inv.method, null);
			RunCoroutines(false);
			// as Unity does, what was created during Update starts before LateUpdate
			StartFresh();
			Each("LateUpdate");
			RunCoroutines(true);
			foreach (var d in s_Destroy.ToArray())
				if (d.time <= Time.time && s_Destroy.Remove(d)) DestroyNow(d.obj);
		}

		// Sends OnApplicationPause(paused) to every live behaviour.
		public static void SendApplicationPause(bool paused) { Broadcast("OnApplicationPause", paused); }
		// Sends OnApplicationQuit to every live behaviour, as Unity does on quitting.
		public static void Quit() { Broadcast("OnApplicationQuit", null); }

		static void StartFresh()
		{
			for (int pass = 0; pass < 10; pass++)
			{
				var fresh = s_Behaviours.Where(b => b.m_On && !b.m_Started).ToArray();
				if (fresh.Length == 0) break;
				foreach (MonoBehaviour b in fresh)
					if (b.m_On && !b.m_Started) { b.m_Started = true; Message(b, "Start"); }
			}
		}

		static void Each(string message)
		{
			foreach (MonoBehaviour b in s_Behaviours.ToArray())
				if (b.m_On && b.m_Started) Message(b, message);
		}
		static void Broadcast(string message, object arg)
		{
			foreach (MonoBehaviour b in s_Behaviours.ToArray())
				if (!b.m_Destroyed && b.m_Awoken) SendTo(b, message, arg);
		}

		#region Messages
		internal static MethodInfo[] FindMethods(Type type, string name)
		{
			lock (s_Methods)
			{
				if (s_Methods.TryGetValue((type, name), out MethodInfo[] found)) return found;
				var list = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					list.AddRange(t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
						.Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition && !list.Any(o => o.GetBaseDefinition() == m.GetBaseDefinition())));
				return s_Methods[(type, name)] = list.ToArray();
			}
		}

		internal static void Message(MonoBehaviour b, string name) { SendTo(b, name, null); }

		// Calls b's method of that name taking the value given (when one is) or no argument; false if none.
		internal static bool SendTo(MonoBehaviour b, string name, object value)
		{
			MethodInfo[] ms = FindMethods(b.GetType(), name);
			if (ms.Length == 0) return false;
			MethodInfo m = ms.FirstOrDefault(x => x.GetParameters().Length == 1 && value != null && x.GetParameters()[0].ParameterType.IsInstanceOfType(value));
			// a text (the host's argument) reaches a number parameter as that number, as a slider hands its value on
			if (m == null && value is string text && (m = ms.FirstOrDefault(x => x.GetParameters().Length == 1 && Number(text, x.GetParameters()[0].ParameterType) != null)) != null)
				value = Number(text, m.GetParameters()[0].ParameterType);
			m ??= ms.FirstOrDefault(x => x.GetParameters().Length == 0);
			if (m == null) return false;
			try
			{
				if (m.Invoke(b, m.GetParameters().Length == 1 ? new[] { value } : null) is IEnumerator routine) StartCoroutine(b, routine, name);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			return true;
		}

		// The number a text gives for a number type; null for another type or a text that is no such number.
		static object Number(string text, Type type)
		{
			if (type.IsEnum || Type.GetTypeCode(type) < TypeCode.SByte || Type.GetTypeCode(type) > TypeCode.Decimal) return null;
			try { return Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture); }
			catch (Exception e) when (e is FormatException || e is OverflowException) { return null; }
		}
		#endregion

		#region Coroutines
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { m_Owner = owner, m_Routine = routine, m_Name = name };
			s_Coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(Predicate<Coroutine> match)
		{
			foreach (Coroutine c in s_Coroutines.ToArray()) if (match(c)) { c.m_Done = true; s_Coroutines.Remove(c); }
		}

		static void Step(Coroutine co)
		{
			bool more;
			try { more = co.m_Routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (co.m_Done) return;
			if (!more)
			{
				co.m_Done = true;
				s_Coroutines.Remove(co);
				foreach (Coroutine p in s_Coroutines.ToArray()) if (!p.m_Done && p.m_Wait == co) Step(p);
				return;
			}
			object y = co.m_Routine.Current;
			co.m_Frame = Time.s_Frame;
			if (y is WaitForSeconds w) co.m_Until = Time.time + w.m_Seconds;
			if (y is IEnumerator nested) y = StartCoroutine(co.m_Owner, nested, null);
			co.m_Wait = y;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in s_Coroutines.ToArray())
			{
				if (co.m_Done) continue;
				if (!co.m_Owner) { StopCoroutines(c => c == co); continue; }
				object w = co.m_Wait;
				if (endOfFrame != w is WaitForEndOfFrame) continue;
				if (!endOfFrame && co.m_Frame >= Time.s_Frame) continue;
				bool ready = w is Coroutine c ? c.m_Done
					: w is AsyncOperation op ? op.isDone
					: w is WaitForSeconds ? Time.time >= co.m_Until
					: !(w?.GetType().GetProperty("isDone")?.GetValue(w) is bool done) || done;
				if (ready) Step(co);
			}
		}
		#endregion

		#region Objects and scenes
		internal static void SetPrefab(GameObject go, bool prefab)
		{
			go.m_Prefab = prefab;
			if (prefab) s_Objects.Remove(go);
			else if (!s_Objects.Contains(go)) s_Objects.Add(go);
			foreach (Transform t in go.transform.m_Children) SetPrefab(t.gameObject, prefab);
		}

		internal static void DestroyNow(Object obj)
		{
			GameObject owner = obj as GameObject ?? (obj as Component)?.m_GameObject;
			if (!obj || (owner != null && owner.m_Prefab)) return;
			var gos = new List<GameObject>();
			var comps = new List<Component>();
			if (obj is GameObject root)
			{
				void Walk(GameObject g) { gos.Add(g); comps.AddRange(g.m_Components); foreach (Transform t in g.transform.m_Children) Walk(t.gameObject); }
				Walk(root);
			}
			else if (obj is Transform) return;
			else if (obj is Component c) comps.Add(c);
			else { obj.m_Destroyed = true; return; }
			foreach (MonoBehaviour b in comps.OfType<MonoBehaviour>())
				if (b.m_On) { b.m_On = false; Message(b, "OnDisable"); }
			foreach (MonoBehaviour b in comps.OfType<MonoBehaviour>())
			{
				StopCoroutines(co => co.m_Owner == b);
				s_Invokes.RemoveAll(i => i.owner == b);
				if (b.m_Awoken && !b.m_Destroyed) Message(b, "OnDestroy");
			}
			foreach (Component c in comps) { c.m_Destroyed = true; c.m_GameObject.m_Components.Remove(c); }
			foreach (GameObject g in gos) { g.m_Destroyed = true; s_Objects.Remove(g); }
			if (obj is GameObject go) go.transform.m_Parent?.m_Children.Remove(go.transform);
		}

		internal static void LoadScene(string name, bool additive)
		{
			if (!s_Scenes.TryGetValue(name, out Action build)) { Debug.LogError("Scene '" + name + "' couldn't be loaded: not registered"); return; }
			if (!additive)
				foreach (GameObject go in s_Objects.ToArray())
					if (go.transform.m_Parent == null && !go.m_KeepOnLoad) DestroyNow(go);
			build();
		}
		#endregion
	}
}
