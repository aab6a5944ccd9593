/*
 * Reads typed values out of loosely typed string-to-object dictionaries such as parsed JSON. Every
 * public getter passes GetValue a converter. A missing key gives the caller's default. A converter
 * that throws is logged with Debug.LogException and also gives the default, so callers never see a
 * conversion exception.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Globalization;

public static class IStorableExtensions
{
    /// <summary>
    /// Never returns null: a missing key, a null value or a value that is not a dictionary all end
    /// in a new empty dictionary, which is not added to self, so writes to it are lost.
    /// </summary>
    public static Dictionary<string, object> GetData(this Dictionary<string, object> self, string key)
    {
        return self.GetData(key, null) ?? new Dictionary<string, object>();
    }

    public static List<object> GetList(this Dictionary<string, object> self, string key)
    {
        return self.GetList(key, null) ?? new List<object>();
    }

    public static Dictionary<string, object> GetData(this Dictionary<string, object> self, string key, Dictionary<string, object> defaultValue)
    {
        return self.GetValue(key, defaultValue, ConvertToDictionary);
    }

    public static List<object> GetList(this Dictionary<string, object> self, string key, List<object> defaultValue)
    {
        return self.GetValue(key, defaultValue, ConvertToList);
    }

    /// <summary>
    /// Convert.ToInt32 rounds doubles to the nearest integer with ties to even (2.5 gives 2, 3.5
    /// gives 4); a long above int.MaxValue throws OverflowException and yields defaultValue; a
    /// stored null gives 0, not defaultValue.
    /// </summary>
    public static int GetInt(this Dictionary<string, object> self, string key, int defaultValue = 0)
    {
        return self.GetValue(key, defaultValue, ConvertToInt);
    }

    /// <summary>
    /// A negative number overflows uint, so the call logs the exception and returns defaultValue.
    /// </summary>
    public static uint GetUInt(this Dictionary<string, object> self, string key, uint defaultValue)
    {
        return self.GetValue(key, defaultValue, ConvertToUInt);
    }

    public static long GetLong(this Dictionary<string, object> self, string key, long defaultValue = 0)
    {
        return self.GetValue(key, defaultValue, ConvertToLong);
    }

    public static float GetFloat(this Dictionary<string, object> self, string key, float defaultValue = 0f)
    {
        return self.GetValue(key, defaultValue, ConvertToFloat);
    }

    public static bool GetBool(this Dictionary<string, object> self, string key, bool defaultValue)
    {
        return self.GetValue(key, defaultValue, ConvertToBoolean);
    }

    public static string GetString(this Dictionary<string, object> self, string key, string defaultValue = null)
    {
        return self.GetValue(key, defaultValue, ConvertToString);
    }

    private static T GetValue<T>(this Dictionary<string, object> self, string key, T defaultValue, ConverDelegate<T> convertDelegate)
    {
        T result;
        object value;
        if (self.TryGetValue(key, out value))
        {
            try
            {
                result = convertDelegate(value);
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
                result = defaultValue;
            }
        }
        else
        {
            result = defaultValue;
        }

        return result;
    }

    private static Dictionary<string, object> ConvertToDictionary(object value)
    {
        return (Dictionary<string, object>)value;
    }

    private static List<object> ConvertToList(object value)
    {
        return (List<object>)value;
    }

    private static int ConvertToInt(object value)
    {
        return Convert.ToInt32(value);
    }

    private static uint ConvertToUInt(object value)
    {
        return Convert.ToUInt32(value);
    }

    private static long ConvertToLong(object value)
    {
        return Convert.ToInt64(value);
    }

    /// <summary>
    /// Invariant culture makes a string such as "1.5" parse the same way on devices whose locale
    /// uses a comma as the decimal separator.
    /// </summary>
    private static float ConvertToFloat(object value)
    {
        return Convert.ToSingle(value, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Numbers convert as nonzero is true; strings must read "True" or "False" in any letter case,
    /// so "1" throws and yields the default.
    /// </summary>
    private static bool ConvertToBoolean(object value)
    {
        return Convert.ToBoolean(value);
    }

    /// <summary>
    /// A stored null becomes an empty string rather than defaultValue.
    /// </summary>
    private static string ConvertToString(object value)
    {
		return Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    private delegate T ConverDelegate<T>(object value);
}
