using System;
using System.Globalization;
using LitJson;

// Reads of JsonData values as the server sends them: numbers may come as int, long, double or string.
public static class JsonDataExtension
{
	public static int ToInt(this JsonData data)
	{
		return (int)ToLong(data);
	}

	public static long ToLong(this JsonData data)
	{
		if (data == null)
		{
			return 0L;
		}
		if (data.IsInt)
		{
			return (int)data;
		}
		if (data.IsLong)
		{
			return (long)data;
		}
		if (data.IsDouble)
		{
			return (long)(double)data;
		}
		if (data.IsBoolean)
		{
			return (bool)data ? 1L : 0L;
		}
		if (data.IsString)
		{
			string text = (string)data;
			long value;
			if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
			{
				return value;
			}
			return (long)double.Parse(text, CultureInfo.InvariantCulture);
		}
		throw new InvalidCastException("JsonData of type " + data.GetJsonType() + " is not a number");
	}

	public static double ToDouble(this JsonData data)
	{
		if (data == null)
		{
			return 0.0;
		}
		if (data.IsDouble)
		{
			return (double)data;
		}
		if (data.IsString)
		{
			return double.Parse((string)data, CultureInfo.InvariantCulture);
		}
		return ToLong(data);
	}

	// true, a non-zero number, or the text "true" or "1".
	public static bool ToBoolean(this JsonData data)
	{
		if (data == null)
		{
			return false;
		}
		if (data.IsBoolean)
		{
			return (bool)data;
		}
		if (data.IsString)
		{
			string text = (string)data;
			return string.Equals(text, "true", StringComparison.OrdinalIgnoreCase) || text == "1";
		}
		return ToDouble(data) != 0.0;
	}

	public static bool Contains(this JsonData data, string key)
	{
		return data != null && data.IsObject && data.ContainsKey(key);
	}

	// The member of an object under the key, which may be a JSON null; false if there is no such member.
	public static bool TryGetValue(this JsonData data, string key, out JsonData value)
	{
		if (Contains(data, key))
		{
			value = data[key];
			return true;
		}
		value = null;
		return false;
	}

	// The member under the key as T, or the default when it is missing or null.
	public static T GetValueOrDefault<T>(this JsonData data, string key, T defaultValue)
	{
		JsonData value;
		if (!TryGetValue(data, key, out value) || value == null)
		{
			return defaultValue;
		}
		Type type = typeof(T);
		object result;
		if (type == typeof(int))
		{
			result = value.ToInt();
		}
		else if (type == typeof(long))
		{
			result = value.ToLong();
		}
		else if (type == typeof(bool))
		{
			result = value.ToBoolean();
		}
		else if (type == typeof(double))
		{
			result = value.ToDouble();
		}
		else if (type == typeof(float))
		{
			result = (float)value.ToDouble();
		}
		else if (type == typeof(string))
		{
			result = value.ToString();
		}
		else if (type == typeof(JsonData))
		{
			result = value;
		}
		else
		{
			result = Convert.ChangeType(value.ToString(), type, CultureInfo.InvariantCulture);
		}
		return (T)result;
	}
}
