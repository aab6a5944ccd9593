// Stand-in for the Unity engine (not rebuilt): Resources, reading the data files under Engine.ResourcesPath
// (prefabs from <path>.json; a top-level { "type", "fields" } without components is a ScriptableObject of that type; texts), with blank placeholders for what does not ship.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
		static Dictionary<string, string> s_Files;
		static string s_FilesRoot;

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance ?? typeof(Object);
			bool asGo = typeof(Component).IsAssignableFrom(type);
			string key = path.ToLowerInvariant() + "|" + (asGo ? typeof(GameObject) : type).FullName;
			if (!s_Cache.TryGetValue(key, out Object asset) || !asset)
				s_Cache[key] = asset = Make(path, asGo ? typeof(GameObject) : type);
			// a prefab asked for by one of its component types comes back whole, as the game's PrefabData<T> casts it
			if (asGo) return (asset as GameObject)?.GetComponent(type) != null ? asset : null;
			return type.IsInstanceOfType(asset) ? asset : null;
		}

		public static ResourceRequest LoadAsync(string path) { return new ResourceRequest { asset = Load(path), isDone = true }; }
		public static void UnloadAsset(Object assetToUnload) { }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }

		// <path> (any case) -> the file shipping for it, whatever its extension.
		static string FindFile(string path)
		{
			string root = Engine.ResourcesPath;
			if (s_Files == null || s_FilesRoot != root)
			{
				s_FilesRoot = root;
				s_Files = new Dictionary<string, string>();
				if (Directory.Exists(root))
					foreach (string f in Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories))
					{
						string rel = Path.GetRelativePath(root, f).Replace('\\', '/');
						rel = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length).ToLowerInvariant();
						if (!s_Files.ContainsKey(rel) || f.EndsWith(".json")) s_Files[rel] = f;
					}
			}
			return s_Files.TryGetValue(path.Replace('\\', '/').TrimStart('/').ToLowerInvariant(), out string file) ? file : null;
		}

		static Object Make(string path, Type type)
		{
			string name = path.Substring(path.LastIndexOf('/') + 1), file = FindFile(path);
			string ext = file == null ? "" : Path.GetExtension(file).ToLowerInvariant();
			Type named = PrefabJson.FindType(name);
			if (ext == ".json")
			{
				using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
				{
					JsonElement e = doc.RootElement;
					bool prefab = e.ValueKind == JsonValueKind.Object && (e.TryGetProperty("components", out _) || e.TryGetProperty("children", out _));
					if (!prefab && e.ValueKind == JsonValueKind.Object && e.TryGetProperty("type", out JsonElement jt) && PrefabJson.FindType(jt.GetString()) is Type st && typeof(ScriptableObject).IsAssignableFrom(st)) named = st;
					if (prefab && (type == typeof(Object) || type == typeof(GameObject)))
						return PrefabJson.Build(e, name, go => s_Cache[path.ToLowerInvariant() + "|" + typeof(GameObject).FullName] = go);
					if (typeof(ScriptableObject).IsAssignableFrom(type) || (type == typeof(Object) && typeof(ScriptableObject).IsAssignableFrom(named)))
					{
						var so = ScriptableObject.CreateInstance(type == typeof(Object) ? named : type);
						so.name = name;
						if (prefab) e = e.GetProperty("components").EnumerateArray().FirstOrDefault();
						if (e.ValueKind == JsonValueKind.Object && e.TryGetProperty("fields", out JsonElement fields)) PrefabJson.SetFields(so, fields, null);
						return so;
					}
				}
			}
			bool text = ext != "" && ext != ".png" && ext != ".jpg" && ext != ".jpeg" && ext != ".wav" && ext != ".ogg" && ext != ".mp3";
			if (text && (type == typeof(Object) || type == typeof(TextAsset)))
				return new TextAsset(File.ReadAllBytes(file)) { name = name };
			if (type == typeof(Object))
			{
				string folders = path.Substring(0, path.Length - name.Length).ToLowerInvariant();
				type = ext == ".png" || ext == ".jpg" || ext == ".jpeg" || new[] { "texture", "sprite", "image", "icon" }.Any(folders.Contains) ? typeof(Texture2D)
					: ext == ".wav" || ext == ".ogg" || ext == ".mp3" || new[] { "sound", "audio", "music" }.Any(folders.Contains) ? typeof(AudioClip)
					: typeof(ScriptableObject).IsAssignableFrom(named) ? named : typeof(GameObject);
			}
			if (type == typeof(GameObject)) return Placeholder(name, named);
			if (type == typeof(Texture2D) || type == typeof(Texture))
			{
				var tex = new Texture2D(8, 8) { name = name };
				if (ext == ".png" || ext == ".jpg" || ext == ".jpeg") tex.LoadImage(File.ReadAllBytes(file));
				return tex;
			}
			if (type.IsAbstract) return null;
			Object blank = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : (Object)Cloner.Create(type);
			blank.name = name;
			return blank;
		}

		// A GameObject named after the path, carrying the component of that name if there is one, with a blank child
		// for each of its serialised GameObject/Component fields.
		static GameObject Placeholder(string name, Type type)
		{
			var go = new GameObject(name, true);
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract) return go;
			Component c = go.AddComponent(type);
			foreach (var f in Cloner.SerializedFields(type))
			{
				Type ft = f.FieldType;
				if (f.GetValue(c) != null || !(ft == typeof(GameObject) || (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract))) continue;
				var child = new GameObject(f.Name, true);
				child.transform.SetParent(go.transform, false);
				f.SetValue(c, ft == typeof(GameObject) ? child : ft == typeof(Transform) ? child.transform : (object)child.AddComponent(ft));
			}
			return go;
		}
	}
}
