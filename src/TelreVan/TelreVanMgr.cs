/*
 * Drives resource updating for the game. It fetches CSV manifests over HTTP with WWW and compares
 * their hashes with the local asset handles to build a list of files to fetch. It then downloads
 * zip patches one at a time through HttpDownload and moves to the next zip each time one unzips
 * successfully. StartToCompare reports its result through a callback as a file list, a zip list
 * and a total size, and StarDownLoadZipPatchList takes a zip list and a total size to begin a run.
 * Both phases share the single instance's fields: the coroutine host, the handle list, the current
 * index and the open error dialog. Every failure opens a retry/reset dialog.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Cute;
using UnityEngine;
using System.Linq;
using System.Security.Cryptography;
using Wizard.Battle.Recovery;
using Wizard;
using Wizard.Title;
using Zenvalor;

namespace TelreVan
{
	/// <summary>
	/// Reached only through GetInstance because the constructor is private. All run state lives in
	/// instance fields, so only one update run is tracked at a time.
	/// </summary>
	public class TelreVanMgr
	{
		/// <summary>
		/// Values after UnknownError count up from 100, so InvalidParams is 101 and RedirectError
		/// is 107. ProcessDownLoadError depends on that numbering. OnDownloadFinish treats
		/// UnZipSucess as the only success result, even though it sits among the error codes.
		/// </summary>
		public enum Code
		{
			None,
			UnknownError = 100,
			InvalidParams, //参数错误
			LinkError, //链接错误
			SizeError, //大小错误
			ReadContentTimeout,
			TimeOut, //下载超时
			Cancel, //取消
			RedirectError, //301,302跳转错误
			DownloadZipManifsetError,
			DownloadManifsetError, //下载Maifest出错
			UnZipFail, //解压失败
			CreateFolderError, //创建文件夹失败
			UnZipHanlderError,
			UnZipFileNameError,
			UnZipOpenFileError,
			UnZipFileDataError,
			UnZipFileStreamError,
			MD5Error, //下载后md5 校验错误
			WriteFileError, //写文件出错
			SpaceNotEnough, //手机储存空间不够
			UnZipSucess, //解压成功
		}

		/// <summary>
		/// Pairs a result Code with a message. HttpRes adds the HTTP status number to it.
		/// </summary>
		public class Res
		{
			public Code code = Code.None;
			public string message;

			public Res(Code code, string message)
			{
				this.message = message;
				this.code = code;
			}
		}

		public class HttpRes : Res
		{
			public HttpRes(Code code, string message, int httpcode)
				: base(code, message)
			{
				this.httpCode = httpcode;
			}

			public int httpCode;
		}

		/// <summary>
		/// Created lazily by the first GetInstance call and kept for the life of the process.
		/// </summary>
		private static TelreVanMgr m_inst;

		/// <summary>
		/// None and Finishing both count as idle for StopDownload and isInDownloadScene. Change it
		/// through UpdateZipState so the progress bar resets when the state changes.
		/// </summary>
		public DownloadConst.TelreVanStat mCurDownloadState = DownloadConst.TelreVanStat.None;

		/// <summary>
		/// Set when a foreground run creates the loading view. It is cleared when a compare finds
		/// no zip patches.
		/// </summary>
		public bool isCreateLoadingScene = false;

		private TelreVanMgr()
		{
		}

		public static TelreVanMgr GetInstance()
		{
			if (m_inst == null)
			{
				m_inst = new TelreVanMgr();
			}

			return m_inst;
		}

		/// <summary>
		/// Entries added here are matched as substrings by isHasBeenCleaned. The list is emptied
		/// after the last zip of a run finishes.
		/// </summary>
		public void AddCleanManifestName(string manifest)
		{
			mCurHasBeenCleanedList.Add(manifest);
		}

		/// <summary>
		/// Saved as an int, 1 or 0. IsLastJanpanDownload reads it back with a default of 0, so a
		/// key that was never written reads as false.
		/// </summary>
		public void SetJanpanDownloadFlag(bool flag)
		{
			Cute.Toolbox.SavedataManager.SetInt(IS_LAST_JANPAN_DOWNLOAD, flag ? 1 : 0);
		}

		public bool IsLastJanpanDownload()
		{
			return Cute.Toolbox.SavedataManager.GetInt(IS_LAST_JANPAN_DOWNLOAD, 0) == 1;
		}

		/// <summary>
		/// Saved as the string "1" or "0". IsNeedAllClean compares it against "1" and defaults to
		/// "0". OnSuccessDownloadManifest writes false at the start of every compare.
		/// </summary>
		public void SetAllCleanUp(bool flag)
		{
			Cute.Toolbox.SavedataManager.SetString(ALL_CLEAN_STR, flag ? "1" : "0");
		}

		/// <summary>
		/// Acts only while a run is active. Stopping every coroutine on the host stops everything
		/// running on that MonoBehaviour, not only downloads. The state is set directly, so
		/// UpdateZipState's progress-bar reset is skipped.
		/// </summary>
		public void StopDownload()
		{
			if (mCurDownloadState != DownloadConst.TelreVanStat.None && mCurDownloadState != DownloadConst.TelreVanStat.Finishing)
			{
				if (mCoroutineObj != null)
				{
					// Must come before Clear, because Clear nulls mCoroutineObj.
					mCoroutineObj.StopAllCoroutines();
				}

				Clear();
				UIManager.GetInstance().LoadingViewManager.CloseResourceDownload();
				mCurDownloadState = DownloadConst.TelreVanStat.None;
			}
		}

		/// <summary>
		/// Clear nulls mResourceDownload, so after a Clear this reads false even if
		/// mCurDownloadState was never reset.
		/// </summary>
		public bool isInDownloadScene()
		{
			bool flag_ret = false;

			if (mCurDownloadState != DownloadConst.TelreVanStat.None && mCurDownloadState != DownloadConst.TelreVanStat.Finishing && mResourceDownload != null)
			{
				flag_ret = true;
			}

			return flag_ret;
		}

		/// <summary>
		/// Resets the download and unzip helpers, deletes the partial zip for the current index,
		/// then drops the run's fields. mCurDownloadIndex and mCurDownloadState are left alone, so
		/// a later run started with isRestDownIndex false resumes at the same index.
		/// </summary>
		public void Clear()
		{
			HttpDownload.Instance.Clear();
			NtUnzip.Instance.Clear();

			// The guard keeps the indexer in range when the list is empty or the index has already
			// moved past its end.
			if (m_curDownloadHandlerList != null && m_curDownloadHandlerList.Count > 0 && mCurDownloadIndex < m_curDownloadHandlerList.Count)
			{
				AssetHandle handler = m_curDownloadHandlerList[mCurDownloadIndex];
				// The file name joins the handle's path with the manifest hash. For example, path
				// "a/b" with hash "abc" gives "a/b.vabc.zip".
				string tmpPath = TelreVanMgr.GetInstance().BuildZipLocalPath(handler.BuildZipLocalPath(), handler.curManifestDataHash);

				if (File.Exists(tmpPath))
				{
					// A failed delete is only logged, so Clear always goes on to reset the rest of
					// the state.
					try
					{
						File.Delete(tmpPath);
					}
					catch (Exception e)
					{
						Debug.LogError("=== e = " + e.Message);
					}
				}
			}

			mResourceDownload = null;
			m_needDecompressList.Clear();
			m_curDownloadHandlerList.Clear();
			mCoroutineObj = null;
			mSuccessCallback = null;
			isDownloadZipPatch = false;
			mDownloadTotalSize = 0;
		}

		/// <summary>
		/// Returns true only when the stored string is exactly "1".
		/// </summary>
		bool IsNeedAllClean()
		{
			return Cute.Toolbox.SavedataManager.GetString(ALL_CLEAN_STR, "0").Equals("1");
		}

		public void CleanManifestFlagList()
		{
			mCurHasBeenCleanedList.Clear();
		}

		/// <summary>
		/// Returns true if any recorded name appears anywhere inside patchZipName. For example, a
		/// recorded "card" matches "card_a.zip". An empty list always gives false.
		/// </summary>
		public bool isHasBeenCleaned(string patchZipName)
		{
			bool isCleaned = false;

			for (int i = 0; i < mCurHasBeenCleanedList.Count; i++)
			{
				if (patchZipName.Contains(mCurHasBeenCleanedList[i]))
				{
					isCleaned = true;
				}
			}

			return isCleaned;
		}

		/// <summary>
		/// Resets any earlier run, stores the new callbacks and total, and primes the rate
		/// calculator with the total bytes. It keeps the screen awake and clears the battle
		/// recovery status and file. Unless isBackground is set, it opens the loading view. Last,
		/// it starts the zip list.
		/// </summary>
		public void StarDownLoadZipPatchList(ResourceDownloader ResourceDownload, MonoBehaviour coroutineObj, List<AssetHandle> downloadZipPatchList, long totalSize, Action successCallBack = null, bool isBackground = false, bool isRestDownIndex = true)
		{
			Debug.LogError("****** StarDownLoadZipPatchList isBackground = " + isBackground);
			// Clear runs before the new fields are assigned. It still sees the previous run's
			// handle list, so that run's partial zip is the one deleted.
			Clear();
			mResourceDownload = ResourceDownload;
			m_needDecompressList.Clear();
			m_curDownloadHandlerList.Clear();
			mCoroutineObj = coroutineObj;
			mSuccessCallback = successCallBack;
			isDownloadZipPatch = true;
			mDownloadTotalSize = totalSize;
			UpdateZipState(DownloadConst.TelreVanStat.CheckingUpdate);
			NtCaculateDownloadRate.UpdateCurTime();
			NtCaculateDownloadRate.SetDirtyFlag(true);
			NtCaculateDownloadRate.SetTotalBytes(mDownloadTotalSize);
			Screen.sleepTimeout = SleepTimeout.NeverSleep;

			if (Wizard.Data.Load != null && Wizard.Data.Load.data != null)
			{
				Wizard.Data.Load.data.BattleRecoveryStatus = (int)RecoveryRecordManagerBase.BattleRecoveryStatus.NONE;
			}

			RecoveryRecordManagerBase.DeleteRecoveryFile();
			NtLogManager.GetInstance().onResStartUpdate();

			if (isBackground == false)
			{
				//create loading scene
				UIManager.GetInstance().LoadingViewManager.CreateResourceDownload();
				isCreateLoadingScene = true;
			}

			// Passing isRestDownIndex false keeps mCurDownloadIndex from the earlier run, because
			// Clear above does not reset it.
			StartDownloadZipList(downloadZipPatchList, isRestDownIndex);
		}

		/// <summary>
		/// The single-file progress bar resets only on a real state change. Repeating the current
		/// state leaves it alone.
		/// </summary>
		public void UpdateZipState(DownloadConst.TelreVanStat state)
		{
			Debug.LogError("UpdateZipState state = " + state);

			if (state != mCurDownloadState)
			{
				Zenvalor.NtCaculateDownloadRate.ResetSigleProgressBar();
			}

			mCurDownloadState = state;
		}

		/// <summary>
		/// Fetches the zip manifest first, then the sounds manifest. Both lambdas append to the
		/// same curNeedDownloadList, and the combined list goes to OnSuccessDownloadManifest. Retry
		/// reruns the whole method, which builds a fresh list.
		/// </summary>
		public void StartToCompare(ResourceDownloader ResourceDownload, MonoBehaviour coroutineObj, Dictionary<string, AssetHandle> assetsHandleDict, Action<List<string>, List<AssetHandle>, long> CompareCallBack = null)
		{
			this.mResourceDownload = ResourceDownload;
			this.mCoroutineObj = coroutineObj;
			mAssetHandleDict = assetsHandleDict;
			List<AssetHandle> curNeedDownloadList = new List<AssetHandle>();

			Action RetryCallback = () =>
			{
				StartToCompare(mResourceDownload, coroutineObj, assetsHandleDict, CompareCallBack);
			};

			// If the cache folders cannot be created, the manifests are never fetched. Only the
			// dialog's retry restarts the method.
			if (Cute.Toolbox.AssetManager.CreateLocalFileCacheDirectories() == false)
			{
				ProcessDownLoadError(TelreVanMgr.Code.CreateFolderError, "", "Create Folder Failed!", "0", RetryCallback);
				return;
			}

			Action<List<AssetHandle>> downloadSoundsManifestSucesscallBck = (list) =>
			{
				//后续有temporarysounds文件，直接处理
				curNeedDownloadList.AddRange(list);
				OnSuccessDownloadManifest(curNeedDownloadList, CompareCallBack);
			};

			Action<List<AssetHandle>> downlaodManifestSucesscallBck = (list) =>
			{
				UniSDK.Dctool.DCToolManager.GetInstance().ntGamePathListSuccess(CustomPreference.GetZipManifestUrlPath(), "", "", "200", "");
				curNeedDownloadList.AddRange(list);
				coroutineObj.StartCoroutine(DownlaodManifest(CustomPreference.GetZipSoundsManifestUrlPath(), downloadSoundsManifestSucesscallBck));
			};

			coroutineObj.StopCoroutine("DownlaodManifest");
			coroutineObj.StartCoroutine(DownlaodManifest(CustomPreference.GetZipManifestUrlPath(), downlaodManifestSucesscallBck));
		}

		//----通用下载 开始--------------------
		IEnumerator CorutineDownloadList(List<string> downloadUrlList, Action<List<AssetHandle>> successCallBack = null)
		{
			// Fetches each URL in order. Every CSV row from every response goes into one list, and
			// the callback gets that list after the last fetch. An empty URL list reports an empty
			// result right away.
			List<string> curDownLoadList = downloadUrlList;

			if (curDownLoadList.Count == 0)
			{
				successCallBack.Call(new List<AssetHandle>());
				yield break;
			}

			List<AssetHandle> needDownloadList = new List<AssetHandle>();

			Action<string> downloadSuccessCallBack = (text) =>
			{
				ArrayList data = null;
				data = Utility.ConvertCSV(text, false);

				for (int i = 0; i < data.Count; i++)
				{
					string[] row = (string[])((ArrayList)data[i]).ToArray(typeof(string));
					AssetHandle hanlder = new AssetHandle(assetType: row[0], manifestName: row[1], dataHash: "", fileName: row.Length >= 5 ? row[4] : null, isPreDown: false, isReDownloadAsset: false);

					if (row.Length >= 5 && !string.IsNullOrEmpty(row[4]))
					{
						hanlder.fileSize = long.Parse(row[4]);
					}

					// Column 5 names the patch manifest the entry came from.
					// OnSuccessDownloadManifest matches it against the zip names to decide which
					// comparison rule applies.
					if (row.Length >= 6 && !string.IsNullOrEmpty(row[5]))
					{//for patch
						hanlder.curPatchManifestName = row[5];
					}

					needDownloadList.Add(hanlder);
				}
			};

			for (int i = 0; i < curDownLoadList.Count; i++)
			{
				string downLoadUrl = curDownLoadList[i];
				// Yielding the nested enumerator makes the loop wait until this fetch ends.
				// _Download runs the parser only when the fetch succeeds.
				yield return _Download(downLoadUrl, downloadSuccessCallBack);
			}

			if (successCallBack != null)
			{
				successCallBack(needDownloadList);
			}
		}

		/// <summary>
		/// Fetches one CSV manifest. Column 0 is the asset type, column 1 the manifest name and
		/// column 2 an optional size. The parsed list goes to the callback once per successful
		/// fetch.
		/// </summary>
		IEnumerator DownlaodManifest(string downloadUrl, Action<List<AssetHandle>> successCallBack = null)
		{
			Action<string> downloadSuccessCallBack = (text) =>
			{
				var needDownloadList = new List<AssetHandle>();
				ArrayList data = null;
				data = Utility.ConvertCSV(text, false);

				for (int i = 0; i < data.Count; i++)
				{
					string[] row = (string[])((ArrayList)data[i]).ToArray(typeof(string));
					AssetHandle hanlder = new AssetHandle(assetType: row[0], manifestName: row[1], dataHash: "", fileName: null, isPreDown: false, isReDownloadAsset: false);

					if (row.Length >= 3 && !string.IsNullOrEmpty(row[2]))
					{
						hanlder.fileSize = long.Parse(row[2]);//for list
					}

					needDownloadList.Add(hanlder);
				}

				if (successCallBack != null)
				{
					successCallBack(needDownloadList);
				}
			};

			yield return _Download(downloadUrl, downloadSuccessCallBack);
		}

		/// <summary>
		/// Fetches a URL as text. A stall timeout guards the fetch, and 301/302 responses are
		/// followed. Retry starts a new coroutine on mCoroutineObj with the original URL, so if
		/// Clear has nulled the host, retry does nothing.
		/// </summary>
		IEnumerator _Download(string downloadUrl, Action<string> successCallBack = null)
		{
			string BaseUrl = downloadUrl;

			Action RetryCallBack = () =>
			{
				if (mCoroutineObj != null)
				{
					mCoroutineObj.StartCoroutine(_Download(downloadUrl, successCallBack));
				}
			};

			List<AssetHandle> needDownloadList = new List<AssetHandle>();
			// The redirect count is reset for each call. It is a shared field, so two fetches
			// running at once use the same counter.
			QuickRetryCount_Cache = 0;

			WWW www = null;
			bool isTimeOut = false;
			string headerStatus = null;

			while (true)
			{
				www = new WWW(BaseUrl);

				if (www == null)
				{
					Debug.LogError(string.Format("download error URL:{0} ", downloadUrl));
					ProcessDownLoadError(Code.DownloadZipManifsetError, downloadUrl, "www create failed", "0", RetryCallBack);
					yield return 0;
					yield break;
				}

				isTimeOut = false;
				// The timer measures time without progress, not total time. If progress sits at
				// 0.4 for more than 30 seconds, the wait ends as a timeout, even if the transfer
				// began long ago.
				float noProgressTime = Time.realtimeSinceStartup;
				float oldProgress = 0;
				float timeOut = 30; //30 seconds timeout
				float progress = 0;

				while (!www.isDone)
				{
					progress = www.progress;

					if (progress > oldProgress)
					{
						oldProgress = progress;
						noProgressTime = Time.realtimeSinceStartup;
					}
					else
					{
						oldProgress = progress;

						if (Time.realtimeSinceStartup - noProgressTime > timeOut)
						{
							isTimeOut = true;
							break;
						}
					}

					yield return null;
				}

				// A missing header table or missing STATUS becomes an empty string. The Contains
				// checks below then see no redirect.
				if (www.responseHeaders == null || www.responseHeaders.TryGetValue("STATUS", out headerStatus) == false)
				{
					headerStatus = "";
				}

				// The status line is searched for the substrings "301" and "302" rather than
				// parsed.
				if (headerStatus.Contains(((int)System.Net.HttpStatusCode.Moved).ToString()) || headerStatus.Contains(((int)System.Net.HttpStatusCode.Redirect).ToString()))
				{
					Debug.LogError(string.Format("301,302 Error Code: {0} ", headerStatus));
					string redirectUrl = "";
					www.responseHeaders.TryGetValue("LOCATION", out redirectUrl);

					// Each redirect raises the count by one. With a maximum of 5, five redirects
					// are followed, and the next redirect response is treated as a timeout.
					if (string.IsNullOrEmpty(redirectUrl) || QuickRetryCount_Cache >= QuickRetyCountMax)
					{
						isTimeOut = true;
						break;
					}
					else
					{
						BaseUrl = redirectUrl;
						QuickRetryCount_Cache++;
						continue;
					}
				}
				else
				{
					break;
				}
			}

			// Every failure here, including an HTTP error, is reported with Code.TimeOut. The
			// status line goes along as the HTTP code.
			if (isTimeOut || !string.IsNullOrEmpty(www.error))
			{
				Debug.LogError(string.Format("download timeOut error URL:{0} ", downloadUrl));
				Debug.LogError(string.Format("ERROR INFO:{0} ", www.error));
				ProcessDownLoadError(Code.TimeOut, downloadUrl, www.error, headerStatus, RetryCallBack);
				yield return 0;
				yield break;
			}

			string text = www.text;

			if (successCallBack != null)
			{
				successCallBack(text);//获取到字符串数据了
			}
		}

		/// <summary>
		/// When zip patches exist, it fetches both patch manifests and compares every non-manifest
		/// local handle against them. With no zips, it uses the asset manager's pre-download list
		/// instead. In the zip case the reported total starts at 0 and counts only the individual
		/// files queued.
		/// </summary>
		void OnSuccessDownloadManifest(List<AssetHandle> DownloadList, Action<List<string>, List<AssetHandle>, long> CompareCallBack = null)
		{
			string downlaodUrl = CustomPreference.GetZipSoundsManifestUrlPath();
			UniSDK.Dctool.DCToolManager.GetInstance().ntGamePathListSuccess(downlaodUrl, "", "", "200", "");
			List<AssetHandle> needDownloadZipPatchList = DownloadList;
			List<string> needDownloadFileList = new List<string>();

			long DownloadTotalSize = 0;
			Dictionary<string, bool> curSearchDict = new Dictionary<string, bool>();

			FileStream saveFile = null;

			SetAllCleanUp(false);

			if (needDownloadZipPatchList.Count > 0)
			{
				Dictionary<string, AssetHandle> tmpPatchDict = new Dictionary<string, AssetHandle>();
				for (int i = 0; i < needDownloadZipPatchList.Count; i++)
				{
					// Keys are the filename up to its first dot, so "foo.v1.zip" becomes "foo".
					// Each zip entry's filename must contain a dot.
					int index = needDownloadZipPatchList[i].filename.IndexOf(".");
					var fileNameKey = needDownloadZipPatchList[i].filename.Substring(0, index);
					tmpPatchDict[fileNameKey] = needDownloadZipPatchList[i];
				}

				Action<List<AssetHandle>> PatchDownloadSucessCallBck = (List<AssetHandle> list) =>
				{
					UniSDK.Dctool.DCToolManager.GetInstance().ntGamePathListSuccess("", "", "", "200", "");
					Dictionary<string, AssetHandle> needDownloadFromPatchDict = new Dictionary<string, AssetHandle>();
					Dictionary<string, AssetHandle> needDownloadFromOriginDict = new Dictionary<string, AssetHandle>();

					for (int i = 0; i < list.Count; i++)
					{
						// An entry counts as served by a zip in this run only if its patch
						// manifest name equals one of those keys.
						if (tmpPatchDict.ContainsKey(list[i].curPatchManifestName))
						{
							needDownloadFromPatchDict[list[i].filename] = list[i];
							if (list[i].filename != null && list[i].filename.Contains("card_foiltextures"))
							{
								Debug.LogError("**********00000.1 OnSuccessDownloadManifest = " + list[i].filename + ";list[i].curManifestDataHash = " + list[i].curManifestDataHash);
							}
						}
						else
						{
							needDownloadFromOriginDict[list[i].filename] = list[i];
							if (list[i].filename != null && list[i].filename.Contains("card_foiltextures"))
							{
								Debug.LogError("********** 000000.2 OnSuccessDownloadManifest = " + list[i].filename + ";list[i].curManifestDataHash = " + list[i].curManifestDataHash);
							}
						}
					}

					long extreFileSize = 0;

					// Each handle falls into one of three cases: listed in a patch manifest,
					// listed in the origin manifest, or in neither.
					foreach (var info in mAssetHandleDict)
					{
						string name = info.Value.filename;
						AssetHandle tmpAssetHandle = info.Value;

						if (tmpAssetHandle.IsManifests() == false)
						{
							if (name != null && name.Contains("card_foiltextures"))
							{
								Debug.LogError("********** 111111111 OnSuccessDownloadManifest = " + name + ";info.Value.curManifestDataHash = " + info.Value.curManifestDataHash);
							}

							if (needDownloadFromPatchDict.ContainsKey(name))
							{
								// For patch-listed files, the file is queued again when the patch
								// manifest's hash differs from the handle's current manifest hash.
								if (needDownloadFromPatchDict[name].curManifestDataHash.Equals(info.Value.curManifestDataHash) == false)
								{
									// The tutorial gate queues a file only when the user needs all
									// resources or the handle is not a tutorial download.
									if (Wizard.Data.Load.data._userTutorial.NeedAllResource || tmpAssetHandle == null || tmpAssetHandle.isTutorialDownload == false)
									{
										tmpAssetHandle.ResetCheckAssetHanldeFlag();
										tmpAssetHandle.ResetDataHash();
										needDownloadFileList.Add(downloadFileNameRename(name));
										extreFileSize += info.Value.fileSize;
									}
								}
							}
							else if (needDownloadFromOriginDict.ContainsKey(name))
							{
								//当前发现 三种zip manifest信息不一致问题解决方案如下：
								if (info.Value.dataHash.Equals(info.Value.curManifestDataHash) == false
									&& tmpAssetHandle.assetType != AssetHandle.AssetType.TemporarySound)//filter TemporarySound
								{
									if (Wizard.Data.Load.data._userTutorial.NeedAllResource || tmpAssetHandle == null || tmpAssetHandle.isTutorialDownload == false)
									{
										tmpAssetHandle.ResetCheckAssetHanldeFlag();
										tmpAssetHandle.ResetDataHash();
										needDownloadFileList.Add(downloadFileNameRename(name));
										extreFileSize += info.Value.fileSize;
									}
								}
							}
							else
							{
								//else pass
								tmpAssetHandle.ResetCheckAssetHanldeFlag();

								if (tmpAssetHandle.isPreDownload && tmpAssetHandle.isReDownloadAsset && tmpAssetHandle.assetType != AssetHandle.AssetType.TemporarySound)
								{
									if (Wizard.Data.Load.data._userTutorial.NeedAllResource || tmpAssetHandle == null || tmpAssetHandle.isTutorialDownload == false)
									{
										tmpAssetHandle.ResetDataHash();
										needDownloadFileList.Add(downloadFileNameRename(name));
										extreFileSize += info.Value.fileSize;
									}
								}
							}
						}
					}

					Debug.LogError("+++++++++++++++   extreFileSize = " + extreFileSize + "_____DownloadTotalSize = " + DownloadTotalSize);
					DownloadTotalSize += extreFileSize;
					// The zip list is passed back unchanged. The file list and size come from the
					// comparison above.
					CompareCallBack.Call(needDownloadFileList, needDownloadZipPatchList, DownloadTotalSize);
				};

				List<string> patchDownloadUrlList = new List<string>();

				patchDownloadUrlList.Add(CustomPreference.GetZipAllPatchManifestUrlPath());
				patchDownloadUrlList.Add(CustomPreference.GetZipAllSoundsPatchManifestUrlPath());

				// Both patch manifests are fetched one after another in a single coroutine, so the
				// comparison runs once, with rows from both.
				mCoroutineObj.StopCoroutine("CorutineDownloadList");
				mCoroutineObj.StartCoroutine(CorutineDownloadList(patchDownloadUrlList, PatchDownloadSucessCallBck));

				return;
			}

			isCreateLoadingScene = false;
			// The flag is inverted: true is passed when the user does not need all resources.
			needDownloadFileList = Cute.Toolbox.AssetManager.GetPreDownloadList(out DownloadTotalSize, !Wizard.Data.Load.data._userTutorial.NeedAllResource);
			CompareCallBack.Call(needDownloadFileList, needDownloadZipPatchList, DownloadTotalSize);
		}

		/// <summary>
		/// Names containing ".usm" get an "m/" prefix unless they already contain "m/" anywhere.
		/// For example, "intro.usm" becomes "m/intro.usm", and "m/intro.usm" stays as it is.
		/// </summary>
		string downloadFileNameRename(string oriFileName)
		{
			if (oriFileName != null && oriFileName.Contains("card_foiltextures"))
			{
				Debug.LogError("********** downloadFileNameRename = " + oriFileName);
			}

			string tmpName = oriFileName;

			if (oriFileName.Contains(".usm") && !oriFileName.Contains("m/"))
			{
				tmpName = "m/" + tmpName;
			}

			return tmpName;
		}

		/// <summary>
		/// Copies the list and starts the handle at the current index. An empty list starts
		/// nothing, and the state stays as it was.
		/// </summary>
		public void StartDownloadZipList(List<AssetHandle> assetList, bool isRestDownIndex = true)
		{
			Debug.LogError("********** StartDownloadZipList  mCurDownloadIndex = " + mCurDownloadIndex + "__ isRestDownIndex = " + isRestDownIndex);
			mMaxCount = assetList.Count;

			if (isRestDownIndex)
			{
				mCurDownloadIndex = 0;
				mCurUnzipIndex = 0;
			}

			m_curDownloadHandlerList.Clear();
			m_curDownloadHandlerList.AddRange(assetList);
			isDownloadZipPatch = true;

			if (m_curDownloadHandlerList.Count > 0)
			{
				Zenvalor.NtCaculateDownloadRate.SetUpdateFileProgressFlag(true);
				// When isRestDownIndex is false, the index carries over and must still be below
				// the new list's count.
				StartDownload(m_curDownloadHandlerList[mCurDownloadIndex]);
			}
		}

		/// <summary>
		/// Builds the parameters from the handle: zip URL, local path, expected size, and
		/// curManifestDataHash as the expected MD5. The three callbacks route progress and the
		/// final result back to this class.
		/// </summary>
		public void StartDownload(AssetHandle assetsHandler)
		{
			Zenvalor.NtCaculateDownloadRate.SetUpdateFileProgressFlag(true);
			string url = assetsHandler.BuildZipURL();
			string path = assetsHandler.BuildZipLocalPath();
			long size = assetsHandler.fileSize;
			string md5 = assetsHandler.curManifestDataHash;
			DownloadParams param = new DownloadParams(url, path, size, md5, (totalBytes) => { onDownloadStart(totalBytes); }, OnDownloadProgress, OnDownloadFinish);
			param.mAssetsHanlder = assetsHandler;
			mParams = param;
			UpdateZipState(DownloadConst.TelreVanStat.DownloadingZip);
			UniSDK.Dctool.DCToolManager.GetInstance().ntGamePatchStart(url, "10000200", size.ToString());
			//应用中心上报 ntGamePatchStart 
			HttpDownload.Instance.DownloadStart(param, mCoroutineObj); //~内部调用NtUnzip解压
		}

		/// <summary>
		/// Resets the per-file counters to the size reported for the new file.
		/// </summary>
		public void onDownloadStart(long totalBytes)
		{
			Zenvalor.NtCaculateDownloadRate.mTotalSingleProgressCount = totalBytes;
			Zenvalor.NtCaculateDownloadRate.mCurSingleProgressIndex = 0;
		}

		/// <summary>
		/// The same byte count sets the single-file bar and the overall downloaded total.
		/// </summary>
		public void OnDownloadProgress(long downloadedBytes)
		{
			Zenvalor.NtCaculateDownloadRate.mCurSingleProgressIndex = downloadedBytes;
			Zenvalor.NtCaculateDownloadRate.UpdateCurrrenFileHasDownload(downloadedBytes);
		}

		/// <summary>
		/// Advances the index. Once it passes the end, nothing more starts.
		/// </summary>
		public void DownloadNextPatch()
		{
			mCurDownloadIndex++;

			if (mCurDownloadIndex < m_curDownloadHandlerList.Count)
			{
				StartDownload(m_curDownloadHandlerList[mCurDownloadIndex]);
			}
		}

		/// <summary>
		/// Only UnZipSucess counts as success. With three zips, a success at index 0 or 1 starts
		/// the next one, and a success at index 2 moves to Finishing and runs the success callback.
		/// Any other code deletes the current zip and opens the error dialog.
		/// </summary>
		public void OnDownloadFinish(Code code, long downloadedBytes, string errrMsg, int httpCode)
		{
			if (code == Code.UnZipSucess && mCurDownloadIndex < m_curDownloadHandlerList.Count)
			{
				AssetHandle resHander = m_curDownloadHandlerList[mCurDownloadIndex];
				// Clears the re-download mark so this handle is not queued again by the next
				// comparison.
				resHander.isReDownloadAsset = false;
				//清掉标记
				Zenvalor.NtCaculateDownloadRate.AddDonwloadBytes(downloadedBytes);
				Debug.LogError("OnDownloadFinish zip AddDonwloadBytes downloadedBytes = " + downloadedBytes);
				NtUnzipProcessCenter.GetInstance().OnUnzipSuccess(resHander);
				UniSDK.Dctool.DCToolManager.GetInstance().ntGamePatchSuccess(resHander.BuildZipURL(), "", "", httpCode.ToString(), "", "10000200", (downloadedBytes / 1024).ToString());

				if (mCurDownloadIndex >= m_curDownloadHandlerList.Count - 1)
				{
					UpdateZipState(DownloadConst.TelreVanStat.Finishing);
					Zenvalor.NtCaculateDownloadRate.SetUpdateFileProgressFlag(false);
					CleanManifestFlagList();

					if (mSuccessCallback != null)
					{
						mSuccessCallback();
					}
				}
				else
				{
					DownloadNextPatch();
				}
			}
			else
			{
				Zenvalor.NtCaculateDownloadRate.SetUpdateFileProgressFlag(false);
				Debug.LogError("download error:" + (int)code);

				if (m_curDownloadHandlerList != null && mCurDownloadIndex < m_curDownloadHandlerList.Count)
				{
					AssetHandle handler = m_curDownloadHandlerList[mCurDownloadIndex];

					// Retry downloads the same handle again. The index has not moved, so a later
					// success continues the list from here.
					Action yesCallBack = () =>
					{
						StartDownload(handler);
					};

					// isDownloadZipPatch picks the zip URL. Otherwise the plain asset URL is used.
					string url = isDownloadZipPatch ? handler.BuildZipURL() : handler.BuildURL();
					string currentZipPath = TelreVanMgr.GetInstance().BuildZipLocalPath(handler.BuildZipLocalPath(), handler.curManifestDataHash);
					DeleteFile(currentZipPath);
					// Adding zero bytes refreshes the rate calculator without counting the failed
					// transfer.
					Zenvalor.NtCaculateDownloadRate.AddDonwloadBytes(0);
					ProcessDownLoadError(code, url, errrMsg, httpCode.ToString(), yesCallBack);
				}
			}
		}

		/// <summary>
		/// Closes any open error dialog first, so only one is shown at a time. The first button
		/// runs retryCall, and the second marks the downloader as canceled. A report is then sent
		/// according to the code.
		/// </summary>
		public void ProcessDownLoadError(Code code, string url, string errorMessage, string httpCode, Action retryCall = null, Action cancelCallBack = null)
		{
			var showMessage = Wizard.Data.SystemText.Get("System_0003");
			var showInfo = GetDownloadErrorMsg(code) + "ErrorCode:" + (int)code;

			if (mCurDialog != null)
			{
				mCurDialog.Close();
				mCurDialog = null;
			}

			DialogBase pDialog = UIManager.GetInstance().CreateDialogClose(true);

			if (pDialog != null)
			{
				pDialog.SetFadeButtonEnabled(false);
				pDialog.SetSize(DialogBase.Size.M);
				pDialog.SetTitleLabel(showMessage);
				pDialog.SetText(showInfo == "" ? Wizard.Data.SystemText.Get("Battle_0300") : showInfo + System.Environment.NewLine + Wizard.Data.SystemText.Get("Battle_0300"), false);
				pDialog.SetReturnMsg(UIManager.GetInstance().gameObject, "CommonRetry", "CommonResetGame");
				pDialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_GrayBtn);
				pDialog.SetButtonText(Wizard.Data.SystemText.Get("Battle_0301"), Wizard.Data.SystemText.Get("System_0006"));
				pDialog.ClickSe_Btn2 = Se.TYPE.SYS_BTN_CANCEL_TRANS;
				pDialog.SetPanelDepth(6000);
				pDialog.onPushButton1 = retryCall;
				pDialog.onPushButton2 = () =>
				{
					mResourceDownload.IsCanceled = true;
				};
			}

			mCurDialog = pDialog;

			if (code == Code.DownloadZipManifsetError)
			{
				UniSDK.Dctool.DCToolManager.GetInstance().ntGameDownPatchList(url, code.ToString(), errorMessage);
			}
			else if (100 < (int)code && (int)code <= 107)
			{
				UniSDK.Dctool.DCToolManager.GetInstance().ntGameDownPatch(url, httpCode, errorMessage, "", "10000200", true);
			}
			else
			{
				UniSDK.Dctool.DCToolManager.GetInstance().ntGameDownPatch(url, httpCode, errorMessage, "", "10000200", false);
			}

			UniSDK.Dctool.DCToolManager.GetInstance().ntGameNormal(code.ToString() + errorMessage);
		}

		/// <summary>
		/// Each message ends with the numeric code. For example, TimeOut ends with "Error
		/// Code:(105)".
		/// </summary>
		public string GetDownloadString(Code code)
		{
			string sConst_ErrorCode = "Error Code:(" + (int)code + ")";

			switch (code)
			{
				case Code.TimeOut:
					return Wizard.Data.SystemText.Get("TelreVan_103") + sConst_ErrorCode;

				case Code.CreateFolderError:
					return Wizard.Data.SystemText.Get("TelreVan_106") + sConst_ErrorCode;

				case Code.UnZipFail:
					return Wizard.Data.SystemText.Get("TelreVan_105") + sConst_ErrorCode;

				case Code.UnknownError:
					return Wizard.Data.SystemText.Get("TelreVan_107") + sConst_ErrorCode;

				case Code.SpaceNotEnough:
					return Wizard.Data.SystemText.Get("TelreVan_108") + sConst_ErrorCode;
			}

			// Any code without its own entry falls back to the TelreVan_104 text.
			return Wizard.Data.SystemText.Get("TelreVan_104") + sConst_ErrorCode;
		}

		/// <summary>
		/// Unlike Clear, this does not catch exceptions, so a failed delete propagates to the
		/// caller.
		/// </summary>
		public void DeleteFile(string path)
		{
			if (File.Exists(path))
			{
				File.Delete(path);
			}
		}

		/// <summary>
		/// Several codes share one text key. UnknownError, InvalidParams, TimeOut and any code not
		/// listed, such as None or UnZipSucess, return an empty string.
		/// </summary>
		public string GetDownloadErrorMsg(Code code)
		{
			string ret = "";
			Wizard.SystemText st = Wizard.Data.SystemText;

			switch (code)
			{
				case Code.LinkError:
				case Code.SizeError:
				case Code.MD5Error:
				case Code.RedirectError:
				case Code.DownloadZipManifsetError:
					ret = st.Get("Nt_Errorcode_001");
					break;

				case Code.ReadContentTimeout:
					ret = st.Get("Nt_Errorcode_002");
					break;

				case Code.UnZipFail:
					ret = st.Get("Nt_Errorcode_003");
					break;

				case Code.CreateFolderError:
				case Code.UnZipHanlderError:
					ret = st.Get("Nt_Errorcode_004");
					break;

				case Code.UnZipFileNameError:
				case Code.UnZipOpenFileError:
				case Code.UnZipFileDataError:
					ret = st.Get("Nt_Errorcode_005");
					break;

				case Code.UnZipFileStreamError:
					ret = st.Get("Nt_Errorcode_006");
					break;

				case Code.WriteFileError:
					ret = st.Get("Nt_Errorcode_007");
					break;

				case Code.SpaceNotEnough:
					ret = st.Get("Nt_Errorcode_008");
					break;

				case Code.Cancel:
					ret = st.Get("Nt_Errorcode_009");
					break;

				case Code.UnknownError:
				case Code.InvalidParams:
				case Code.TimeOut:
					break;
			}

			return ret;
		}

		/// <summary>
		/// Appends ".v", the hash and ".zip". For example, "x" with "abc" gives "x.vabc.zip".
		/// </summary>
		public string BuildZipLocalPath(string path, string md5)
		{
			return path + ".v" + md5 + ".zip";
		}

		public string BuilMyOwnMd5Prefix(string md5)
		{
			return "";
		}

		/// <summary>
		/// For a non-empty hash it uses the same ".v" form as the local zip name. "abc" gives
		/// ".vabc", and a null or empty hash gives an empty string.
		/// </summary>
		public string BuildMyOwnUrlPrefix(string md5)
		{
			if (!string.IsNullOrEmpty(md5))
			{
				return ".v" + md5;
			}

			return "";
		}

		/// <summary>
		/// The local handles given to the last StartToCompare, keyed by the caller. The comparison
		/// reads and resets flags on these handles.
		/// </summary>
		Dictionary<string, AssetHandle> mAssetHandleDict;

		bool isAllCleanPatch = false;

		/// <summary>
		/// The most redirects one _Download call follows before it gives up.
		/// </summary>
		const int QuickRetyCountMax = 5;// update server config error

		int QuickRetryCount_Cache = 0;

		const string ALL_CLEAN_STR = "ALL_CLEAN_STR_FLAG";

		public const string IS_LAST_JANPAN_DOWNLOAD = "IS_LAST_JANPAN_DOWNLOAD"; 

		ResourceDownloader mResourceDownload;

		DownloadParams mParams;

		int mMaxCount = 0;

		/// <summary>
		/// Index into m_curDownloadHandlerList. It is reset only when a list starts with
		/// isRestDownIndex true.
		/// </summary>
		int mCurDownloadIndex = 0;

		long mDownloadTotalSize = 0;

		List<string> mCurHasBeenCleanedList = new List<string>();

		/// <summary>
		/// Decides whether the error path reports a zip URL or a plain asset URL.
		/// </summary>
		bool isDownloadZipPatch = true;

		int mCurUnzipIndex = 0;

		List<AssetHandle> m_curDownloadHandlerList = new List<AssetHandle>();

		List<AssetHandle> m_needDecompressList = new List<AssetHandle>();

		/// <summary>
		/// Runs once, after the last zip of the list unzips.
		/// </summary>
		Action mSuccessCallback;

		/// <summary>
		/// Hosts every coroutine this class starts. Clear nulls it, after which retries from
		/// _Download do nothing.
		/// </summary>
		MonoBehaviour mCoroutineObj;

		/// <summary>
		/// The error dialog currently open. ProcessDownLoadError closes it before showing a new
		/// one.
		/// </summary>
		DialogBase mCurDialog;
	}
}
