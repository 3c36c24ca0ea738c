using System.Collections.Generic;
using LitJson;

namespace Wizard
{
	/// <summary>
	/// Reads localized text: a JSON object of key to text, or of key to an object of language
	/// code to text.
	/// </summary>
	public static class LocalizeJson
	{
		public static void Parse(IDictionary<string, string> dic, string region, string json, bool isTrimKey)
		{
			if (string.IsNullOrEmpty(json))
			{
				return;
			}
			JsonData data = JsonMapper.ToObject(json);
			if (!data.IsObject)
			{
				return;
			}
			foreach (var key in data.Keys)
			{
				JsonData value = data[key];
				string text = null;
				if (value == null)
				{
					continue;
				}
				if (value.IsObject)
				{
					if (region != null && value.Keys.Contains(region) && value[region] != null)
					{
						text = value[region].ToString();
					}
				}
				else
				{
					text = value.ToString();
				}
				if (text != null)
				{
					dic[isTrimKey ? key.Trim() : key] = text;
				}
			}
		}
	}
}
