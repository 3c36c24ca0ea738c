using System;
using System.Collections;
using System.Collections.Generic;
using Cute;

namespace Wizard
{
	/// <summary>
	/// The interface text, looked up by key. Data.SystemText holds the one in use; the static Get
	/// reads from it.
	/// </summary>
	public class SystemText
	{
		// システムテキストのファイル名
		private const string SYSTEM_TEXT_FILE_NAME = "text/systemtext";
		// NT キーワードの接頭辞
		private const string NT_KEYWORD_PREFIX = "Nt_Battle_keyword_";

		public IDictionary<string, string> TextDictionary { get; private set; }

		// テキストの言語 (地域) コード
		public string RegionCode { get; private set; }

		public SystemText()
		{
			TextDictionary = new Dictionary<string, string>();
			RegionCode = "";
		}

		public static SystemText GetInstance()
		{
			return Data.SystemText;
		}

		private static string FilePath
		{
			get { return Toolbox.ResourcesManager.GetAssetTypePath(SYSTEM_TEXT_FILE_NAME, ResourcesManager.AssetLoadPathType.Master); }
		}

		/// <summary>
		/// Builds the text anew in the current text language.
		/// </summary>
		public void Initialize()
		{
			TextDictionary = new Dictionary<string, string>();
			RegionCode = CustomPreference.GetTextLanguage();
			var json = Toolbox.ResourcesManager.LoadObject(FilePath, true) as UnityEngine.TextAsset;
			if (json != null)
			{
				LocalizeJson.Parse(TextDictionary, RegionCode, json.ToString(), false);
			}
		}

		/// <summary>
		/// Takes in the persisted system text before the asset manifest is read, so Initialize can
		/// use the newer text.
		/// </summary>
		public static IEnumerator TryLoadPersistant()
		{
			bool isDone = false;
			Toolbox.AssetManager.CachePersistantAssetBeforeManifestLoad(FilePath, () => { isDone = true; });
			while (!isDone)
			{
				yield return 0;
			}
		}

		/// <summary>
		/// Loads the persisted text and builds the text in use from it.
		/// </summary>
		public static IEnumerator TryLoad()
		{
			yield return TryLoadPersistant();
			if (Data.SystemText == null)
			{
				Data.SystemText = new SystemText();
			}
			Data.SystemText.Initialize();
		}

		public static string Get(string key, params object[] args)
		{
			if (Data.SystemText == null)
			{
				return key;
			}
			return Data.SystemText.GetText(key, args);
		}

		/// <summary>
		/// A missing key gives the key itself. Arguments fill the text's {0}, {1} ... places.
		/// </summary>
		public string GetText(string key, params object[] args)
		{
			string text;
			if (key == null || !TextDictionary.TryGetValue(key, out text))
			{
				return key;
			}
			if (args == null || args.Length == 0)
			{
				return text;
			}
			try
			{
				return string.Format(text, args);
			}
			catch (FormatException)
			{
				return text;
			}
		}

		/// <summary>
		/// The number of texts whose key starts with the prefix.
		/// </summary>
		public int Count(string prefix)
		{
			int count = 0;
			foreach (var key in TextDictionary.Keys)
			{
				if (key.StartsWith(prefix, StringComparison.Ordinal))
				{
					count++;
				}
			}
			return count;
		}

		/// <summary>
		/// The battle keywords' titles and descriptions, by key.
		/// </summary>
		public Dictionary<string, string> GetNtKeyWordDic()
		{
			var dic = new Dictionary<string, string>();
			foreach (var pair in TextDictionary)
			{
				if (pair.Key.StartsWith(NT_KEYWORD_PREFIX, StringComparison.Ordinal))
				{
					dic.Add(pair.Key, pair.Value);
				}
			}
			return dic;
		}

		/// <summary>
		/// Texts the server sends for the loading screen replace those of the same key.
		/// </summary>
		public void loadLoadTextNt(string json)
		{
			LocalizeJson.Parse(TextDictionary, RegionCode, json, false);
		}
	}
}

/// <summary>
/// Lets a held SystemText answer Get as the static one does (Data.SystemText.Get(key)); in the
/// global namespace, so that files importing no namespace find it too.
/// </summary>
public static class SystemTextExtension
{
	public static string Get(this Wizard.SystemText self, string key, params object[] args)
	{
		return self.GetText(key, args);
	}
}
