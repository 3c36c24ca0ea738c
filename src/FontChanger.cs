/*
 * Loads the game font for the current text language from an asset bundle named after the
 * language's font type, then publishes it through Global.GAME_FONT and GAME_FONT_NAME. Both
 * coroutines cache the bundle and poll each frame until the cache callback sets a flag. They then
 * load the Font from the language's font folder and invoke the caller's callback whether or not a
 * font was found. FontReset returns to the W7 name with no font object.
 */
using System.Collections;
using System;
public class FontChanger
{
	public FontChanger()
	{
	}
	public void Start()
	{
	}
	public static IEnumerator FontChange(Action callback = null)
	{
		string font = FontChanger.getFont();
		string text = "font_" + font + ".unity3d";
		bool isDone = false;
		string filename = text.ToLower();
		Cute.Toolbox.AssetManager.CacheAsset(filename, delegate
		{
			Cute.AssetHandle assetHandle = Cute.Toolbox.AssetManager.GetAssetHandle(filename, true);
			if (assetHandle != null)
			{
				assetHandle.isMultipleHandleIgnorAsset = true;
			}
			isDone = true;
		});
		while (!isDone)
		{
			yield return 0;
		}

        UnityEngine.Font font2 = Cute.Toolbox.ResourcesManager.LoadObject<UnityEngine.Font>("Fonts/" + Cute.CustomPreference.GetTextLanguage() + "/" + font);
		if (font2 != null)
		{
			// Only this path pre-renders the default character set into the font texture before
			// publishing the font.
			FontChanger.FixBrokenWord(font2, null);
			Global.GAME_FONT = font2;
			Global.GAME_FONT_NAME = font;
		}
		if (callback != null)
		{
			callback();
		}
	}

	public static void FixBrokenWord(UnityEngine.Font baseFont, string chineseTxt = null)
	{
		if (chineseTxt == null)
		{
			chineseTxt = (UnityEngine.Resources.Load("Data/Chinese3000") as UnityEngine.TextAsset).ToString();
		}
		UnityEngine.Material material = baseFont.material;
		UnityEngine.Texture mainTexture = material.mainTexture;
		// Asks the font to add every character of the text to its texture now, so those glyphs are
		// already present when labels draw them.
		baseFont.RequestCharactersInTexture(chineseTxt);
		material = baseFont.material;
		mainTexture = material.mainTexture;
	}

	public static IEnumerator FontTryChangePersistant(Action callback)
	{
		string font = FontChanger.getFont();
		string text = "font_" + font + ".unity3d";
		bool isDone = false;
		bool isHandle = false;
		string filename = text.ToLower();
		Cute.Toolbox.AssetManager.CachePersistantAssetBeforeManifestLoad(filename, delegate
		{
			Cute.AssetHandle assetHandle = Cute.Toolbox.AssetManager.GetAssetHandle(filename, true);
			if (assetHandle != null)
			{
				assetHandle.isMultipleHandleIgnorAsset = true;
				Cute.Toolbox.ResourcesManager.RegistTemporaryAsset(filename);
				isHandle = true;
			}
			isDone = true;
		});
		while (!isDone)
		{
			yield return 0;
		}
        UnityEngine.Font font2 = Cute.Toolbox.ResourcesManager.LoadObject<UnityEngine.Font>("Fonts/" + Cute.CustomPreference.GetTextLanguage() + "/" + font);
		if (font2 != null)
		{
			Global.GAME_FONT_NAME = font;
			Global.GAME_FONT = font2;
		}
		else
		{
			// On failure the bundle cache is cleared and only the name falls back to W7; GAME_FONT
			// keeps whatever value it had.
			Cute.Toolbox.AssetManager.ClearAssetCacheAssetBundle();
			Global.GAME_FONT_NAME = "W7";
		}
		if (callback != null)
		{
			callback();
		}
	}

	public static void FontReset()
	{
		Global.GAME_FONT = null;
		Global.GAME_FONT_NAME = "W7";
	}

	private static string getFont()
	{
		return Global.GetFontLangType(Cute.CustomPreference.GetTextLanguage());
	}
}
