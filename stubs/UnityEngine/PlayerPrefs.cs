// Stand-in for the Unity engine (not rebuilt): PlayerPrefs, kept as JSON in a file under Engine.DataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_Values;

		static string FilePath => Path.Combine(Engine.DataPath, "PlayerPrefs.json");

		static Dictionary<string, object> Values
		{
			get
			{
				if (s_Values == null)
				{
					s_Values = new Dictionary<string, object>();
					if (File.Exists(FilePath))
					{
						foreach (var p in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)))
						{
							s_Values[p.Key] = p.Value.ValueKind == JsonValueKind.Number ? p.Value.GetInt32() : p.Value.GetString();
						}
					}
				}
				return s_Values;
			}
		}

		public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
		public static void SetInt(string key, int value) { Values[key] = value; Save(); }
		public static void SetString(string key, string value) { Values[key] = value; Save(); }

		public static void Save()
		{
			Directory.CreateDirectory(Engine.DataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
		}
	}
}
