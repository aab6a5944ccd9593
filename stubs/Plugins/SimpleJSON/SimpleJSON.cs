// Stand-in for SimpleJSON (not rebuilt): JSON.Parse hands on to the MiniJSON stand-in (System.Text.Json) and wraps what it reads.
using System.Collections.Generic;

namespace SimpleJSON
{
	public class JSONNode
	{
		private readonly object m_Value;

		public JSONNode(object value) { m_Value = value; }

		public JSONNode this[string aKey] => new JSONNode(m_Value is Dictionary<string, object> d && d.TryGetValue(aKey, out object v) ? v : null);
		public JSONNode this[int aIndex] => new JSONNode(m_Value is List<object> l && aIndex >= 0 && aIndex < l.Count ? l[aIndex] : null);
		public int Count => m_Value is Dictionary<string, object> d ? d.Count : m_Value is List<object> l ? l.Count : 0;
		public string Value => m_Value == null ? "" : System.Convert.ToString(m_Value, System.Globalization.CultureInfo.InvariantCulture);
	}

	public static class JSON
	{
		public static JSONNode Parse(string aJSON) => new JSONNode(MiniJSON.Json.Deserialize(aJSON));
	}
}
