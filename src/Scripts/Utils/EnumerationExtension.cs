using System;
using System.Reflection;

/// Enum values with a string (e.g. UIEventId -> the message name sent to a button).
public static class EnumerationExtension
{
	[AttributeUsage(AttributeTargets.Field)]
	public class StringValue : Attribute
	{
		public StringValue(string value)
		{
			Value = value;
		}

		public string Value { get; private set; }
	}

	/// The value's StringValue, or its name when it has none.
	public static string GetStringValue(this Enum value)
	{
		FieldInfo field = value.GetType().GetField(value.ToString());
		StringValue attribute = field != null ? field.GetCustomAttribute<StringValue>() : null;
		return attribute != null ? attribute.Value : value.ToString();
	}
}
