using LitJson;

// Reads of optional members of JsonData objects.
public static class LitJsonExtention
{
	// The member under the key as a long, or the default when it is missing or null.
	public static long ToLongOrDefault(JsonData data, string key, long defaultValue)
	{
		return data.GetValueOrDefault(key, defaultValue);
	}
}
