using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

/// Reading values of a JSON object (Dictionary) that may be missing or of another type.
public static class DictionaryExtensions
{
	public static bool TryGetInt(this Dictionary<string, object> self, string key, out int value)
	{
		long result;
		bool found = self.TryGetLong(key, out result);
		value = found ? (int)result : 0;
		return found;
	}

	public static bool TryGetLong(this Dictionary<string, object> self, string key, out long value)
	{
		value = 0;
		object raw;
		if (self == null || !self.TryGetValue(key, out raw) || raw == null)
		{
			return false;
		}
		try
		{
			value = raw is string ? (long)double.Parse((string)raw, CultureInfo.InvariantCulture) : Convert.ToInt64(raw, CultureInfo.InvariantCulture);
			return true;
		}
		catch (Exception)
		{
			return false;
		}
	}

	public static bool TryGetString(this Dictionary<string, object> self, string key, out string value)
	{
		object raw;
		value = self != null && self.TryGetValue(key, out raw) && raw != null ? Convert.ToString(raw, CultureInfo.InvariantCulture) : null;
		return value != null;
	}

	public static bool TryGetList(this Dictionary<string, object> self, string key, out List<object> value)
	{
		object raw = null;
		value = self != null && self.TryGetValue(key, out raw) ? raw as List<object> : null;
		return value != null;
	}

	public static bool TryGetDictionary(this Dictionary<string, object> self, string key, out Dictionary<string, object> value)
	{
		object raw = null;
		value = self != null && self.TryGetValue(key, out raw) ? raw as Dictionary<string, object> : null;
		return value != null;
	}

	/// The list under the key with its elements of type T, or defaultValue when there is none.
	public static List<T> GetList<T>(this Dictionary<string, object> self, string key, List<T> defaultValue)
	{
		List<object> list;
		return self.TryGetList(key, out list) ? list.OfType<T>().ToList() : defaultValue;
	}
}
