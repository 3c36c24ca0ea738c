/*
 * Downloads banner images by URL into a static texture map keyed by the URL's last path segment,
 * retrying stalled, failed or tiny downloads up to RELOAD_MAX_CNT times. Each new texture is also
 * written to the picture cache folder. A lazily created singleton kept across scenes runs the
 * coroutines. Callers add callbacks to OnDownloadTextureDone, which fire after each new texture is
 * stored, then read textures by name. The map is emptied only by ClearBannerImageMapCache.
 */
using Cute;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class NtBannerTextureHelper : MonoBehaviour
{
	private const int RELOAD_MAX_CNT = 10;

	private static NtBannerTextureHelper _instance = null;

	/// <summary>
	/// Keyed by file name alone, so two URLs ending in the same file name share one entry.
	/// </summary>
	private static Dictionary<string, Texture2D> _t2dMapping = new Dictionary<string, Texture2D>();

	public List<EventDelegate> OnDownloadTextureDone = new List<EventDelegate>();

	/// <summary>
	/// First access creates a GameObject that survives scene loads and attaches the helper to it.
	/// </summary>
	public static NtBannerTextureHelper instance
	{
		get
		{
			if (NtBannerTextureHelper._instance == null)
			{
				GameObject gameObject = new GameObject("_NtBannerTextureHelper")
				{
					transform = 
					{
						parent = null
					}
				};
				MonoUtils.Reset(gameObject.transform);
				UnityEngine.Object.DontDestroyOnLoad(gameObject);
				NtBannerTextureHelper._instance = NGUITools.AddMissingComponent<NtBannerTextureHelper>(gameObject);
			}
			return NtBannerTextureHelper._instance;
		}
	}

	public void DownloadTexture(string url)
	{
		base.StartCoroutine(this._Download(url));
	}

	private IEnumerator _Download(string imageUrl)
	{
        int reloadCnt = 0;
        WWW www;
        while (true)
        {
            bool isTimeOut = false;
            bool isReload = false;
            // A URL ending in img/top/b1.png is stored under b1.png.
            string name = imageUrl.Substring(imageUrl.LastIndexOf("/") + 1);
            // Checked on every retry too, so a name already loaded stops the download.
            if (NtBannerTextureHelper._t2dMapping.ContainsKey(name))
            {
                yield break;
            }
            string cachedFilePath = AssetManager.cachePicPath + name;
            float progress = 1f;
            www = new WWW(imageUrl);
            if (www == null)
            {
                yield break;
            }
            // The stall timer restarts whenever progress rises; more than 10 seconds without a
            // rise counts as a timeout.
            float noProgressTime = Time.realtimeSinceStartup;
            float oldProgress = 0f;
            float timeOut = 10f;
            while (!www.isDone)
            {
                progress = www.progress;
                if (progress <= oldProgress)
                {
                    oldProgress = progress;
                    if (Time.realtimeSinceStartup - noProgressTime > timeOut)
                    {
                        isTimeOut = true;
                        // Out of retries, the timeout ends this attempt without a reload; the
                        // error check below then fails and the retry limit check ends the loop.
                        if (reloadCnt >= RELOAD_MAX_CNT)
                        {
                            break;
                        }
                        reloadCnt++;
                        isReload = true;
                        break; // 読み込みNGでトライ回数が残っているのでリロード
                    }
                }
                else
                {
                    oldProgress = progress;
                    noProgressTime = Time.realtimeSinceStartup;
                }
                yield return null;
            }
            if (isReload)
            {
                continue;
            }
            if (string.IsNullOrEmpty(www.error) && !isTimeOut)
            {
                Texture2D t2d = www.texture;
                t2d.wrapMode = TextureWrapMode.Clamp;
                // An image of at most 8 by 8 pixels counts as a failed download and is fetched
                // again while retries remain.
                if (t2d.width <= 8 && t2d.height <= 8)
                {
                    if (reloadCnt >= RELOAD_MAX_CNT)
                    {
                        break;
                    }
                    reloadCnt++;
                    continue;
                }
                // Another download of the same name may have finished while this one ran.
                if (NtBannerTextureHelper._t2dMapping.ContainsKey(name) || t2d == null)
                {
                    break;
                }
                NtBannerTextureHelper._t2dMapping.Add(name, t2d);
                // Callbacks run once the texture is in the map, before the file is written.
                EventDelegate.Execute(this.OnDownloadTextureDone);
                if (!Directory.Exists(AssetManager.cachePicPath))
                {
                    Directory.CreateDirectory(AssetManager.cachePicPath);
                }
                File.WriteAllBytes(cachedFilePath, www.bytes);
                break;
            }
            // Reached after an error or a timeout; the loop ends once the retry count is used up.
            if (reloadCnt >= RELOAD_MAX_CNT)
            {
                break;
            }
            reloadCnt++; // 読み込みNGでトライ回数が残っているのでリロード
        }
        www.Dispose();
	}

	/// <summary>
	/// Returns null when no texture is stored under that name.
	/// </summary>
	public Texture2D GetImage(string name)
	{
		Texture2D result = null;
		if (NtBannerTextureHelper._t2dMapping.TryGetValue(name, out result))
		{
			return result;
		}
		return null;
	}

	public int GetTextureAmount()
	{
		return NtBannerTextureHelper._t2dMapping.Keys.Count;
	}

	public bool ContainTexture(string key)
	{
		return NtBannerTextureHelper._t2dMapping.ContainsKey(key);
	}

	/// <summary>
	/// Empties only the in-memory map; files already written to the cache folder stay.
	/// </summary>
	public void ClearBannerImageMapCache()
	{
		if (NtBannerTextureHelper._t2dMapping != null)
		{
			NtBannerTextureHelper._t2dMapping.Clear();
		}
	}
}
