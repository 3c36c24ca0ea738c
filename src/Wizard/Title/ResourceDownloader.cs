/*
 * Runs the title-screen resource update: it checks the asset manifest, picks the asset lists and
 * zip patches to fetch, asks the player to confirm sizes, and runs the downloads as coroutines on
 * a host MonoBehaviour. Start calls CheckManifest, which builds either the tutorial list or the
 * full predownload list, and then takes either the foreground download path or the no-download
 * path. ntZipTutorialDownload and DirectCompareAndDownLoadByChs compare local asset handles
 * through TelreVanMgr, which returns a file list, a zip patch list and a byte total. Zip patches
 * are fetched first, and their completion handlers clear the patch list before
 * telreVanAssetGroupAfterZip fetches the loose assets. Much of the state is static (patch list,
 * totals, background list, background choice), so later flows and later instances read values
 * written by earlier ones. NtCaculateDownloadRate is given a new byte total before each download
 * group starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cute;
using UnityEngine;
using BrivoRix.Unity3d;
using Zenvalor;
using Wizard.Battle.Recovery;
using TelreVan;

namespace Wizard.Title
{
    using static Cute.Toolbox;
    public class ResourceDownloader : ITitleProc
	{
		/// <summary>
		/// Set by Start's callbacks once the title step may move on: after battle recovery, when
		/// nothing needs downloading, or after the font change that follows a finished foreground
		/// download.
		/// </summary>
		public bool IsFinished { get; private set; }
		/// <summary>
		/// Set by the confirmation dialogs when the player declines or closes them without
		/// choosing; Start clears it, and a cancelled dialog never runs its confirm callback.
		/// </summary>
		public bool IsCanceled { get; set; }
		/// <summary>
		/// Once true, CheckManifest skips manifest initialization and only re-prompts for a pending
		/// zip patch; the compare and list-building paths set it.
		/// </summary>
		public bool IsCheckedManifest { get; private set; }
		/// <summary>
		/// True when m_assetList has entries after a check; Start uses it to choose between the
		/// download and no-download flows, and telreVanAssetGroupAfterZip uses it to decide whether
		/// loose assets are fetched.
		/// </summary>
		public bool IsNeedDownload { get; private set; }
		public bool IsDownloaded { get; private set; }
		/// <summary>
		/// Set when a foreground download begins, at the same step that deletes the battle recovery
		/// file.
		/// </summary>
		public bool IsSkipBattleRecovery { get; private set; }
		private const float TRANSITIONAL_BGM_DELAY_TIME = 0.5f;		// BGM切り替え時のDelay

		/// <summary>
		/// Seconds to wait before StartBackgroundDownload is retried after its start request fails.
		/// </summary>
		private const float WAIT_BEFORE_RETRY_BACKGROUND_DOWNLOAD = 5.0f;

		/// <summary>
		/// Loose asset names for the current download group; it is replaced by the manifest check,
		/// the compare callbacks or the background list, and it is cleared to null after a
		/// foreground download completes.
		/// </summary>
		private List<string> m_assetList;
		/// <summary>
		/// Host for the coroutines this class starts; it is passed to TelreVanMgr as well.
		/// </summary>
		private readonly MonoBehaviour m_coroutineObj;

		// 是否选择后台下载
		public static bool IsBackgroundDownload = false;

		// 后台下载大小
		public static float BgDownloadSize { get; private set; }

		private static List<string> _bgDownloadList = null;

		/// <summary>
		/// Byte total for the background group; when positive it overrides mFileTotalSize in
		/// getFileSize, DownloadAsset and DirectCompareAndDownLoadByChs, and clearStaticData sets
		/// it back to zero.
		/// </summary>
		public static long mFileTotalSizeNewBackground = 0;
		/// <summary>
		/// Asset list held back for the background group; it is static, so it outlives this
		/// instance and is swapped into m_assetList when the later pass starts.
		/// </summary>
		private static List<string> m_assetListNewBackground;

		public static bool needSkipTutorialZip = false;

		/// <summary>
		/// Byte total of the current group, filled through out parameters or the compare callback;
		/// it feeds the progress total and the megabyte figure in ShowAlertDialog.
		/// </summary>
		public static long mFileTotalSize = 0;

		/// <summary>
		/// Pending zip patches, kept static so DirectCompareAndDownLoadByChs can reuse them; each
		/// completion handler clears and nulls the list, so a later call runs a fresh compare.
		/// </summary>
		public static List<AssetHandle> mZipPactchList;

		public bool isNeedDownloadPatch = false;

		/// <summary>
		/// Set only when the tutorial-first compare returns neither bytes nor files;
		/// ShowTutorialBgDownloadDialog then skips the background offer.
		/// </summary>
		public static bool isNoAssetDownloadExceptTutorailAsset = false;

		/// <summary>
		/// True while the user's tutorial data says the full resource set is not yet needed.
		/// </summary>
		private static bool IsTutorial { get { return !Data.Load.data._userTutorial.NeedAllResource; } }

		/// <summary>
		/// Static fields are left as they are, so values written by an earlier instance remain
		/// visible here.
		/// </summary>
		public ResourceDownloader(MonoBehaviour coroutineObj)
		{
			this.m_coroutineObj = coroutineObj;
			OnAddEvent();
		}

		/// <summary>
		/// With isDownNewerFirst false, the compare result becomes both the current group and the
		/// background group; with true, m_assetList keeps the list chosen earlier and only the
		/// background group receives the result.
		/// </summary>
		public void ntZipTutorialDownload(System.Action start , bool isDownNewerFirst)
        {
			Debug.LogError("ntZipTutorialDownload  11 ");
			System.Action<List<string>, List<AssetHandle>, long> StartToCompareEnd = delegate (List<string> fileList, List<AssetHandle> zipPactchList, long totalFileSize)
			{
				// Filling both groups means that whichever path runs next finds both a list and a
				// total.
				if (!isDownNewerFirst)
                {
					m_assetList = fileList;
					mFileTotalSize = totalFileSize;

					//这个也给初始值
					mFileTotalSizeNewBackground = totalFileSize;
					m_assetListNewBackground = fileList;

				}
				else {
					// Tutorial-first: m_assetList still holds the tutorial list that downloads
					// now, and the full compare result is parked for the background pass.
					mFileTotalSizeNewBackground = totalFileSize;
					m_assetListNewBackground = fileList;
                    if (m_assetListNewBackground != null) {
						Debug.LogError("先下载新手的isDownNewerFirst = " + isDownNewerFirst + " ********* m_assetListNewBackground count= " + m_assetListNewBackground.Count +";;mFileTotalSizeNewBackground = "+ mFileTotalSizeNewBackground);
						if (m_assetListNewBackground.Count > 0)
                        {
							Debug.LogError("先下载新手的 m_assetListNewBackground[0] = " + m_assetListNewBackground[0]);
						}
                    }
                    else {
						Debug.LogError("先下载新手的 m_assetListNewBackground = null");
					}

					// Only when both the total is zero and the list is empty is the flag set; a
					// zero total with files still queued does not count as nothing left.
					if (mFileTotalSizeNewBackground <= 0) {

						if (m_assetListNewBackground == null || m_assetListNewBackground.Count <= 0)
                        {
							isNoAssetDownloadExceptTutorailAsset = true;
						}
					}


				}

				// Stored in the static field so later flows, including
				// DirectCompareAndDownLoadByChs, see the same patches.
				mZipPactchList = zipPactchList;
				isNeedDownloadPatch = mZipPactchList.Count > 0;

				this.IsCheckedManifest = true;
				Debug.LogError("isDownNewerFirst = " + isDownNewerFirst + " ********* ntZipTutorialDownload 2222 mZipPactchList = " + mZipPactchList.Count +";m_assetList = "+ m_assetList.Count + ";mFileTotalSize = "+ mFileTotalSize);
                if (m_assetList != null) {
					string temppsss = "";
					for(int i=0; i< m_assetList.Count; i ++)
                    {
						temppsss += m_assetList[i] + ";";
					}
					Debug.LogError("isDownNewerFirst = "+ isDownNewerFirst + " ********* ntZipTutorialDownload temppsss = " + temppsss);
				}
				

                if (start != null)
                {
					start.Call();
				}
			};

			// The manager is cleared before each comparison; the results arrive through
			// StartToCompareEnd, which then calls start.
			TelreVanMgr.GetInstance().Clear();
			TelreVanMgr.GetInstance().StartToCompare(this, m_coroutineObj, AssetManager.GetAssetHandelDict(), StartToCompareEnd);
			
		}

		/// <summary>
		/// Resets the per-run flags, then branches inside the CheckManifest callback; no download
		/// path sets IsFinished until its dialogs and downloads have finished.
		/// </summary>
		public void Start()
		{
			UnisdkMgr.GetInstance().Log(string.Format("[ResourceDownloader] StartResourceDownload:{0} Time:{1}", SdkU3d.isCommonPackage(), Time.realtimeSinceStartup));

			IsCanceled = false;
			IsDownloaded = false;
			BgDownloadSize = 0;
			IsSkipBattleRecovery = false;

			CheckManifest(m_coroutineObj, () =>
				{
					// During battle recovery the proc ends at once, without dialogs or downloads.
					if (UIManager.GetInstance().isBattleRecovery)
					{
						IsFinished = true;
						return;
					}

					Debug.LogError("CheckManifest onfinish IsNeedDownload  = " + IsNeedDownload);
					if (!IsNeedDownload)
					{//不需要下载，直接将 IsFinished 设为true
						m_coroutineObj.StartCoroutine(FontChanger.FontChange(() =>
							{
								// Even with an empty tutorial list, a full compare still runs, so
								// the player can be offered a background download of the rest.
								if (IsTutorial)
								{
									//如果是新手状态，再去下载前几个

									System.Action benginDownload = () => {

										if (mZipPactchList != null)
										{
											mZipPactchList.Clear();
										}
										mZipPactchList = null;

										Debug.LogError("**这里是 已经下完新手资源了后的流程 StarDownLoadZipPatchList finish  m_assetList.Count = " + m_assetList.Count);
										IsNeedDownload = m_assetList != null && m_assetList.Count > 0;
										this.IsCheckedManifest = true;

										telreVanAssetGroupAfterZip();
									};

									ntZipTutorialDownload(() => {

										ShowDialogAndStartDownload(() => {
											IsFinished = true;
											Debug.LogError("**ShowDialogAndStartDownload finish  mZipPactchList.Count = " + mZipPactchList.Count);

											// Downloading continues only if the player chose the
											// background option; otherwise IsFinished is already
											// set and the rest is not fetched here.
											if (IsBackgroundDownload)
											{
												if (mZipPactchList.Count > 0)
												{
													TelreVanMgr.GetInstance().StarDownLoadZipPatchList(this, UIManager.GetInstance(), mZipPactchList, mFileTotalSize, benginDownload, IsBackgroundDownload , true);
												}
												else {
													Debug.LogError("初始补丁不用下的情况 2");
													benginDownload.Invoke();
												}
											}

										});
									}, false);

								}
								else
								{//IsTutorial
									IsFinished = true;
								}
							}));

						// A loading scene created elsewhere is closed because this path shows no
						// download view.
						if (TelreVanMgr.GetInstance().isCreateLoadingScene)
						{
							UIManager.GetInstance().LoadingViewManager.CloseResourceDownload();
						}
						return;
					}

					// The three actions below run in the reverse of the order they are declared:
					// downSuccess, then start, then downFinishCallback.
					CustomPreference.SetShowAnnWhenStartGame(true);
					Action downFinishCallback = () =>
					{
							Debug.LogError("***************** downFinishCallback ");
							TelreVanMgr.GetInstance().UpdateZipState(DownloadConst.TelreVanStat.Finishing);

							if (Data.Load != null && Data.Load.data != null)
							{
								if (Data.Load.data._userTutorial.tutorial_step != 100)
								{
									SavedataManager.SetString("FIRST_LOADING_FLAG", "1");
								}
							}
							System.Action callback = () =>
							{
								GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TITLE_START);
								IsDownloaded = true;

								UIManager.GetInstance().LoadingViewManager.FadeOutResourceDownload();
								UIManager.GetInstance().CreatFadeClose(()=> {
									UIManager.GetInstance().createInSceneLoading(false, false , true);
									UIManager.GetInstance().LoadingViewManager.CloseResourceDownload();

									// m_assetList is nulled here; the background benginDownload
									// restores it from m_assetListNewBackground, so without a
									// parked list the background pass downloads nothing.
									m_assetList.Clear();
									m_assetList = null;
								 Debug.LogError("set m_assetList null 1");
									IsNeedDownload = false;
									m_coroutineObj.StartCoroutine(FontChanger.FontChange(() =>
									{
									NtLogManager.GetInstance().onResFinishUpdate(true);
									IsFinished = true;
									}));

									Debug.LogError("----IsBackgroundDownload = " + IsBackgroundDownload);
									// Statistics are reset so the background pass does not count
									// bytes from the foreground group.
									NtCaculateDownloadRate.ResetDownloadInfo();

									if (IsBackgroundDownload)
									{
										// Swaps in the parked background list, sets IsNeedDownload
										// from it and hands off to telreVanAssetGroupAfterZip.
										System.Action benginDownload = () => {

												if (mZipPactchList != null)
												{
													mZipPactchList.Clear();
												}
												mZipPactchList = null;
												if (m_assetListNewBackground != null && m_assetListNewBackground.Count > 0)
												{
													m_assetList = m_assetListNewBackground;
												}

												if (m_assetList != null)
												{
													Debug.LogError("benginDownload  mZipPactchList 0000 clear  m_assetList.Count = " + m_assetList.Count);
													IsNeedDownload = m_assetList.Count > 0;
													if (IsNeedDownload)
                                                    {
														Debug.LogError("benginDownload  mZipPactchList 0000 clear  m_assetList[0] = " + m_assetList[0]);
													}
													
												}
												this.IsCheckedManifest = true;

												telreVanAssetGroupAfterZip();

										};

										if (mZipPactchList != null && mZipPactchList.Count > 0)
                                        {
											//一定要覆盖原有大小
											mFileTotalSize = mFileTotalSizeNewBackground;
											// Patches go first, with benginDownload as the
											// completion callback, so loose assets start only
											// after the zip patches.
											TelreVanMgr.GetInstance().StarDownLoadZipPatchList(this, UIManager.GetInstance(), mZipPactchList, mFileTotalSize, benginDownload, IsBackgroundDownload, true);
										}
										else {
											Debug.LogError("初始补丁不用下的情况 1");

											// Without a patch pass, the progress total comes from
											// getFileSize, which also copies the background total
											// into mFileTotalSize before
											// telreVanAssetGroupAfterZip reads it.
											NtCaculateDownloadRate.UpdateCurTime();
											NtCaculateDownloadRate.SetDirtyFlag(true);
											NtCaculateDownloadRate.SetTotalBytes(getFileSize(true));

											benginDownload.Invoke();
										}


										// The load count is cleared before polling, because
										// StartBackgroundDownloadWhenReady waits until
										// ResourcesManager allows a background start.
										ResourcesManager.ClearLoadCount();
										UIManager.GetInstance().StartCoroutine(StartBackgroundDownloadWhenReady());
							}
							});
							};

							callback();
						};


						System.Action start = () =>
					{
						// Keeps the screen awake for the duration of the foreground download.
						Screen.sleepTimeout = SleepTimeout.NeverSleep;
						IsSkipBattleRecovery = true;
						RecoveryRecordManagerBase.DeleteRecoveryFile();

						NtLogManager.GetInstance().onResStartUpdate();

						// The download view is created only when no loading scene exists yet;
						// CheckManifest clears that flag when its list is non-empty.
						if (!TelreVanMgr.GetInstance().isCreateLoadingScene)
						{
							UIManager.GetInstance().LoadingViewManager.CreateResourceDownload();
						}

						NtCaculateDownloadRate.UpdateCurTime();
						NtCaculateDownloadRate.SetDirtyFlag(true);
						NtCaculateDownloadRate.SetUpdateFileProgressFlag(true);
						// The total must be set before DownloadAssetGroup starts, or progress is
						// measured against a stale total.
						NtCaculateDownloadRate.SetTotalBytes(mFileTotalSize);

						TelreVanMgr.GetInstance().UpdateZipState(DownloadConst.TelreVanStat.Downloading);
						m_coroutineObj.StartCoroutine(ResourcesManager.DownloadAssetGroup(m_assetList, downFinishCallback, true, true));
					};

					System.Action downSuccess = () =>
					{
							// A tutorial user downloads the tutorial list first; the compare for
							// the remaining loose assets runs before it and is parked for later.
							if (IsTutorial)
							{
								//如果是新手，同时又有大量散资源需要下载，那么需要下载新手的600资源，还需要下载剩余的散资源
								//那么剩余的散资源要等600新手资源下完了再去下载

								Debug.LogError("**** IsTutorial true 下载完600新手资源 ");

								ntZipTutorialDownload(() =>
								{

									ShowDialogAndStartDownload(() => {

										start.Invoke();

									});
								}, true);

							}
							else
							{
								Debug.LogError("**** 非新手 ");

								start.Invoke();
							}
					};


							// Example: no patch and a total of 3,000,000 bytes shows the size
							// prompt; a total of 0 or a pending patch goes straight to
							// downSuccess.
							if (!isNeedDownloadPatch && mFileTotalSize > 0)
							{//如果不需要下载初始补丁，并且整体下载资源又大于0，则弹框提示，否则直接下载

								Debug.LogError("*** 新手下载资源 或者散资源下载 1");
								ShowAlertDialog(downSuccess);
							}
							else {

								Debug.LogError("*** 新手下载资源 或者散资源下载 2");
								downSuccess.Call();
							}

				});

		}

		/// <summary>
		/// The confirm button fetches load text from the server first, and the callback runs only
		/// when that request succeeds.
		/// </summary>
		private void ShowAlertDialog(System.Action onConfirmCallBack = null)
		{
			UIManager.GetInstance().closeInSceneLoading(true);
			// Progress-file updates stay off while the dialog is open; the start action in Start
			// turns them back on.
			NtCaculateDownloadRate.SetUpdateFileProgressFlag(false);

			var text = Data.SystemText;

			var dialog = UIManager.GetInstance().CreateDialogClose();
			
			dialog.SetTitleLabel(text.Get("TelreVan_001"));
			string message = text.Get("TelreVan_002");
			if (mFileTotalSize > 0)
			{
				// Rounds up to whole megabytes: 5,000,000 bytes / 1,048,576 = 4.77, which is shown
				// as 5.
				float finalMb = (float)Math.Ceiling(mFileTotalSize / 1048576.0f);
				message = string.Format(text.Get("TelreVan_006"), finalMb.ToString());
			}
			dialog.SetText(message);
			dialog.AddButton(DialogBase.ButtonType.Blue, true, text.Get("TelreVan_003"));
			dialog.AddButton(DialogBase.ButtonType.Blue, true, text.Get("TelreVan_004"));
			dialog.SetPanelDepth(2000);


			// Closing without a choice counts as a cancel, the same as the second button.
			dialog.onCloseWithoutSelect = delegate
			{
				IsCanceled = true;
			};
			dialog.onPushButton1 = delegate
			{
				var getLoadTextTask = new NtGetLoadTextTask();
				UIManager.GetInstance().StartCoroutine(NetworkManager.Connect(getLoadTextTask, (result) => {

					onConfirmCallBack.Invoke();

					}, BaseTask.OnRequestFailed, BaseTask.OnFailedErrorCode));
			};
			dialog.onPushButton2 = delegate
			{
				IsCanceled = true;
			};
			dialog.SetTextAlignment(NGUIText.Alignment.Center);
			// Runs whichever button closes the dialog.
			dialog.OnClose = () =>
			{
				UIManager.GetInstance().CreatFadeOpen();
			};
		}

		/// <summary>
		/// Initializes the manifest only once; later calls either re-ask about a pending patch or
		/// report completion at once.
		/// </summary>
		private void CheckManifest(MonoBehaviour coroutineObj, Action onFinished)
		{

			// Reads m_assetList.Count, so the list must have been set by the manifest branch or by
			// an earlier call.
			System.Action benginDownload = () => {

				if (mZipPactchList != null)
				{
					mZipPactchList.Clear();
				}
				mZipPactchList = null;
				this.IsNeedDownload = m_assetList.Count > 0;
				this.IsCheckedManifest = true;
				onFinished.Call();
			};

			// Downloads pending patches first and then runs benginDownload, or runs it at once
			// when the list is empty.
			System.Action OnConfirm = delegate
			{
				if (mZipPactchList.Count > 0)
				{
					TelreVanMgr.GetInstance().StarDownLoadZipPatchList(this, m_coroutineObj, mZipPactchList, mFileTotalSize, benginDownload, IsBackgroundDownload , true);
				}
				else {
					benginDownload.Invoke();
				}
			};

			if (IsCheckedManifest)
			{
				if (isNeedDownloadPatch)
				{
					ShowAlertDialog(OnConfirm);
				}
				else
				{
					onFinished.Call();
				}
			}
			else
			{
				coroutineObj.StartCoroutine(AssetManager.InitializeManifest(() =>
				{//遍历所有资源，查看哪些资源需要下载
					NtCaculateDownloadRate.ResetDownloadInfo();
					ResourcesManager.ClearLoadCount();

					Debug.LogError("CheckManifest --- 2 Data.Load.data._userTutorial.NeedAllResource " + Data.Load.data._userTutorial.NeedAllResource);

					// Users still in the tutorial get the shorter tutorial list; everyone else
					// gets the full predownload list, and either call writes mFileTotalSize.
					if (!Data.Load.data._userTutorial.NeedAllResource)
					{
						//先下载开头的几个文件
						m_assetList = AssetManager.GetTutorialDownloadList(out mFileTotalSize);
					}
					else
					{
						m_assetList = AssetManager.GetPreDownloadList(out mFileTotalSize, false);
					}

					// A non-empty list closes the loading view and clears isCreateLoadingScene, so
					// start in Start creates its own download view.
					if (m_assetList.Count > 0)
					{
						Debug.LogError("m_assetList.Count = " + m_assetList.Count + ";m_assetList[0] = " + m_assetList[0]);
						UIManager.GetInstance().LoadingViewManager.CloseResourceDownload();
						TelreVanMgr.GetInstance().isCreateLoadingScene = false;
					}

					benginDownload.Invoke();


				}, !(Data.Load.data._userTutorial.tutorial_step == 100)));
			}
		}

		/// <summary>
		/// Runs without Start, so it relies on the static patch list and totals left by an earlier
		/// flow, or runs a fresh compare when no patches are pending.
		/// </summary>
		public void DirectCompareAndDownLoadByChs(System.Action successCallBack = null)
		{
			Debug.LogError("***************** DirectCompareAndDownLoadByChs *****************");
			//直接对比并进行下载的接口

			//需要利用静态的 mZipPactchList 以及 mFileTotalSize ，因为这个方法是没有经过 Start（）

			if (mZipPactchList != null && mZipPactchList.Count > 0)
			{

                if (m_assetList != null)
				{
					Debug.LogError("***************** DirectCompareAndDownLoadByChs *****************  m_assetList count = " + m_assetList.Count);
				}

				// Bytes already counted are subtracted from the background total: 500 MB total
				// with 120 MB downloaded leaves 380 MB, and the counters restart from zero.
				if (mFileTotalSizeNewBackground > 0)
				{
					if (mFileTotalSizeNewBackground > NtCaculateDownloadRate.hasDownloadedBytes)
					{
						mFileTotalSizeNewBackground -= NtCaculateDownloadRate.hasDownloadedBytes;

						NtCaculateDownloadRate.ResetDownloadInfo();
						Debug.LogError("***************** DirectCompareAndDownLoadByChs ***************** 尝试reset下载大小 mFileTotalSizeNewBackground = " + mFileTotalSizeNewBackground);
					}

					mFileTotalSize = mFileTotalSizeNewBackground;
				}

				this.IsCheckedManifest = true;
				TelreVanMgr.GetInstance().StarDownLoadZipPatchList(this, m_coroutineObj, mZipPactchList, mFileTotalSize, successCallBack, false, false);
			}
			else {

				// No pending patches: compare afresh, store the results, then download the patches
				// or report success directly.
				System.Action<List<string>, List<AssetHandle>, long> StartToCompareEnd = delegate (List<string> fileList, List<AssetHandle> zipPactchList, long totalFileSize)
				{
					this.m_assetList = fileList;
					mZipPactchList = zipPactchList;
					mFileTotalSize = totalFileSize;

					isNeedDownloadPatch = mZipPactchList.Count > 0;

					this.IsCheckedManifest = true;
					if (isNeedDownloadPatch)
					{
						TelreVanMgr.GetInstance().StarDownLoadZipPatchList(this, m_coroutineObj, mZipPactchList, mFileTotalSize, successCallBack, false , true);
					}
					else {
						if (successCallBack != null)
						{
							successCallBack.Invoke();
						}

					}
				};

				TelreVanMgr.GetInstance().Clear();
				TelreVanMgr.GetInstance().StartToCompare(this, m_coroutineObj, AssetManager.GetAssetHandelDict(), StartToCompareEnd);
			}
		}

		/// <summary>
		/// Asks the player to confirm the size reported by AssetManager; confirming downloads and
		/// then changes scene, and declining returns to title through a software reset.
		/// </summary>
		public void DownloadAssetList(UIManager.ViewScene nextScene, UIManager.ChangeViewSceneParam param = null)
		{
			var text = Data.SystemText;

			var dialog = UIManager.GetInstance().CreateDialogClose();
			dialog.SetTitleLabel(text.Get("Title_0010"));
			float size = AssetManager.GetDownloadSize();
			dialog.SetText(text.Get("Title_0011", new[] {
				Cute.AssetManager.GetSuffixByDigit(size),
			}));
			dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
			dialog.SetButtonText(
				text.Get("Title_0032")
			);
			dialog.SetPanelDepth(2000);

			dialog.onCloseWithoutSelect = delegate
			{
				BackToTitle();
			};
			dialog.onPushButton1 = delegate
			{
				var getLoadTextTask = new NtGetLoadTextTask();
				UIManager.GetInstance().StartCoroutine(NetworkManager.Connect(getLoadTextTask, (result) => {
				DownloadAsset(nextScene, param);
				}, BaseTask.OnRequestFailed, BaseTask.OnFailedErrorCode));
				
			};
			dialog.onPushButton2 = delegate
			{
				BackToTitle();
			};
		}

		/// <summary>
		/// List precedence: the coroutine result when the JP_DOWNLOAD flag is on, then a parked
		/// background list with a positive total, then a non-empty coroutine result.
		/// </summary>
		public void CalculatePredownloadList(Action<List<string>> onFinish)
		{
			m_coroutineObj.StartCoroutine(AssetManager.PreDownloadListCoroutine(downloadList => {
				
				if (global::Zenvalor.OpenFlagMgr.IsEnabled(OpenFlagType.JP_DOWNLOAD))
				{
					m_assetList = downloadList;
					NtCaculateDownloadRate.ResetDownloadInfo();
				}
				else if (m_assetListNewBackground != null && m_assetListNewBackground.Count > 0 && mFileTotalSizeNewBackground > 0)
				{

					Debug.LogError("CalculatePredownloadList m_assetListNewBackground != null");
					m_assetList = m_assetListNewBackground;
				}
				else if(downloadList != null && downloadList.Count > 0)
                {
					Debug.LogError("CalculatePredownloadList m_assetListNewBackground == null");
					m_assetList = downloadList;
					NtCaculateDownloadRate.ResetDownloadInfo();
				}

				// If no branch matched, the previous m_assetList is passed on, which may be null.
				onFinish.Call(m_assetList);


			}));

		}
		/// <summary>
		/// Passes the list and size from the coroutine straight through without touching instance
		/// state.
		/// </summary>
		static void CalculatePredownloadListNoTutorial(Action<List<string>, float> onFinish)
		{
			UIManager.GetInstance().StartCoroutine(AssetManager.PreDownloadListCoroutine(
					 (downloadList, size) => onFinish.Call(downloadList, size)
					 , false));
		}

		/// <summary>
		/// Background choice and the tutorial-zip skip flag are static, so they are cleared before
		/// the reset; the next pass then starts with background download off.
		/// </summary>
		private void BackToTitle()
		{
			IsBackgroundDownload = false;
			needSkipTutorialZip = false;
			SoftwareResetBase.SoftwareReset();
		}

		private void DownloadAsset(UIManager.ViewScene nextScene, UIManager.ChangeViewSceneParam param)
		{
			// The start notification is sent without callbacks; the download goes ahead without
			// waiting for it.
			var downloadStartTask = new DownloadStartTask();
			UIManager.GetInstance().StartCoroutine(
				NetworkManager.Connect(downloadStartTask, null, null, null, true, false, true, true));
			UIManager uiManager = UIManager.GetInstance();
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			GameMgr.GetIns().GetSoundMgr().PlayBGM(Bgm.BGM_TYPE.TITLE, TRANSITIONAL_BGM_DELAY_TIME);
			uiManager.CreatFadeOpen();
			uiManager.LoadingViewManager.CreateResourceDownload();
			Action callback = () =>
			{
				var task = new DownloadFinishTask();
				UIManager.GetInstance().StartCoroutine(NetworkManager.Connect(task, null, null, null, true, false, true, true));

				TelreVanMgr.GetInstance().UpdateZipState(DownloadConst.TelreVanStat.Finishing);
				uiManager.LoadingViewManager.FadeOutResourceDownload();
				uiManager.CreatFadeClose(() =>
				{
					uiManager.createInSceneLoading(false, false, true);

					uiManager.LoadingViewManager.CloseResourceDownload();

					if (m_assetList != null)
					{
						m_assetList.Clear();
						m_assetList = null;
					Debug.LogError("set m_assetList null 2");
					}
					uiManager.ChangeViewScene(nextScene, param);
				});
			};

			ResourcesManager.ClearLoadCount();

			// Clears the patch list, fixes the progress total, marks assets for re-download and
			// starts the loose asset group with callback as its completion.
			System.Action benginDownload = () =>
			{
				if (mZipPactchList != null)
				{
					mZipPactchList.Clear();
				}
				mZipPactchList = null;
				needSkipTutorialZip = false;
				Debug.LogError("mZipPactchList 0000 clear mFileTotalSizeNewBackground = "+ mFileTotalSizeNewBackground);
				if (m_assetList != null)
				{
					Debug.LogError("benginDownload ----- m_assetList = " + m_assetList.Count);
				}
                else if (m_assetListNewBackground != null) {
					Debug.LogError("benginDownload ----- m_assetList = null 但是 m_assetListNewBackground不是null = " + m_assetListNewBackground.Count);
				}

				//这行代码很关键，不去加的话，如果是折叠框架的情况下，因为这个切换场景后的下载方式 是与折叠框架的下载方式不同的，所以就会导致，
				//优先下载1200多资源后，马上又去下载800多基础下载的时候 基础下载的时候计算的散资源大小为0
                if (mFileTotalSizeNewBackground > 0 && mFileTotalSizeNewBackground != mFileTotalSize)
				{
					mFileTotalSize = mFileTotalSizeNewBackground;
				}

				NtCaculateDownloadRate.UpdateCurTime();
				NtCaculateDownloadRate.SetDirtyFlag(true);
				NtCaculateDownloadRate.SetUpdateFileProgressFlag(true);
				NtCaculateDownloadRate.SetTotalBytes(mFileTotalSize);

				// Assets whose local data hash differs from the manifest hash are flagged, so the
				// download treats them as re-downloads.
				if (m_assetList != null)
				{
					//而且也要找到存在于本地资源的表的 需要从cdn上再次下载的那些资源，标注记号
					foreach(string nameAsset in m_assetList)
                    {
						AssetHandle assetHandle;
						if (AssetManager.GetAssetHandelDict().TryGetValue(nameAsset, out assetHandle))
						{
							if (!assetHandle.dataHash.Equals(assetHandle.manifestDataHash))
							{
								assetHandle.isReDownloadAsset = true;
							}
						}
					}

				}

				TelreVanMgr.GetInstance().UpdateZipState(DownloadConst.TelreVanStat.Downloading);
				uiManager.StartCoroutine(ResourcesManager.DownloadAssetGroup(m_assetList, callback, true, true));
			};

			// The list and total are built before benginDownload, so the background-total override
			// inside it compares against the fresh value.
			m_assetList = AssetManager.GetPreDownloadList(out mFileTotalSize , false);

			benginDownload.Invoke();
		}

		/// <summary>
		/// Only tutorial-state users get a background download; for others the state is set to None
		/// and nothing is sent.
		/// </summary>
		private static void StartBackgroundDownload()
		{
			if (!IsTutorial)
			{
				ResourcesManager.BgDownloadState = Cute.ResourcesManager.BackgroundDownloadState.None;
				return;
			}
			ResourcesManager.BgDownloadState = Cute.ResourcesManager.BackgroundDownloadState.Init;
			UIManager uiManager = UIManager.GetInstance();
			var task = new DownloadStartTask();
			uiManager.StartCoroutine(NetworkManager.Connect(task, (resultCode) =>
			{
				uiManager.LoadingViewManager.CreateBackgroundDownloadInfo();
				AssetManager.SetDownloadAsBg(true);
			}, (e) =>
			{
				// On failure another attempt is scheduled after
				// WAIT_BEFORE_RETRY_BACKGROUND_DOWNLOAD, repeating for as long as the request
				// keeps failing.
				uiManager.StartCoroutine(WaitAndRetryBackgroundDownload());
			}, null, true, false, false, false));
		}


		static IEnumerator WaitAndRetryBackgroundDownload()
		{
			yield return new WaitForSeconds(WAIT_BEFORE_RETRY_BACKGROUND_DOWNLOAD);

			StartBackgroundDownload();
		}

		static IEnumerator StartBackgroundDownloadWhenReady()
		{
			// Polls once per second until ResourcesManager allows a background start.
			while (!ResourcesManager.CanStartBgDownload())
			{
				yield return new WaitForSeconds(1f);
			}

			StartBackgroundDownload();
		}

		/// <summary>
		/// Offers a background download of the remaining assets; whatever the answer, start runs
		/// when the dialog closes.
		/// </summary>
		static void ShowTutorialBgDownloadDialog(Action start)
		{
			Debug.LogError("小包-----ShowTutorialBgDownloadDialog 1");

			long fileTotalSize = 0;
			//决定是否需要展示对话框
            if (mZipPactchList != null && mZipPactchList.Count > 0 && mFileTotalSizeNewBackground > 0)
			{
				fileTotalSize = mFileTotalSizeNewBackground;
			}
            else if (m_assetListNewBackground != null && m_assetListNewBackground.Count > 0&& mFileTotalSizeNewBackground > 0)
			{
				fileTotalSize = mFileTotalSizeNewBackground;
			}
			else
			{
				fileTotalSize = mFileTotalSize;
			}

			if (fileTotalSize > 0 && !isNoAssetDownloadExceptTutorailAsset)
			{
				var text = Data.SystemText;
				var dialog = UIManager.GetInstance().CreateDialogClose();
				dialog.SetTitleLabel(text.Get("Title_0010"));
				dialog.SetText(text.Get("Title_0037", NtCaculateDownloadRate.GetFromatBytesStr(fileTotalSize)), false);
				dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
				dialog.SetButtonText(
					text.Get("Title_0038"),
					text.Get("Title_0039")
				);
				dialog.SetPanelDepth(2000);

				dialog.onCloseWithoutSelect = delegate
				{
					IsBackgroundDownload = false;
				};
				dialog.onPushButton2 = delegate
				{
					IsBackgroundDownload = false;
				};
				dialog.onPushButton1 = delegate
				{
					IsBackgroundDownload = true;
				};

				// start runs on close after any button has set IsBackgroundDownload, so the choice
				// is already known when it executes.
				dialog.OnClose = start;
			}
			else
			{
				// When the dialog is skipped, IsBackgroundDownload keeps whatever value it already
				// had.
				start();
			}
		}

		private static void ShowDialogAndStartDownload(Action start)
		{
			ShowTutorialBgDownloadDialog(() =>
			{
				// start runs first; background polling begins only if the dialog set the
				// background choice.
				start();
				if (IsBackgroundDownload)
				{
					ResourcesManager.ClearLoadCount();
					UIManager.GetInstance().StartCoroutine(StartBackgroundDownloadWhenReady());
				}
			});
		}

		private void OnServerListUpdate()
		{
		}

		private void OnAddEvent()
		{
			OnRemoveEvent();

			EventDispatcher.AddListener(EventName.ServerListUpdate, OnServerListUpdate);
		}

		private void OnRemoveEvent()
		{
			EventDispatcher.RemoveListener(EventName.ServerListUpdate, OnServerListUpdate);
		}


		//用于下载资源进度条显示
		public static long getFileSize(bool isCheckFirst)
        {
            // isCheckFirst is not read; whenever a background total exists it is copied into
            // mFileTotalSize, so a 50 MB current total with a 200 MB background total returns 200
            // MB and leaves both at 200 MB.
            if (mFileTotalSizeNewBackground > 0)
            {
				mFileTotalSize = mFileTotalSizeNewBackground;
            }
			return mFileTotalSize;


		}

		/// <summary>
		/// Downloads m_assetList in the background state when IsNeedDownload is true; either way it
		/// ends by clearing the parked background list and total.
		/// </summary>
		private void telreVanAssetGroupAfterZip()
        {
			// Runs as the completion of the loose asset download, or at once when there is nothing
			// to download.
			System.Action clearStaticData = () =>
			{
				Debug.LogError("-- downFinishCallbackBackground clear mFileTotalSizeNewBackground m_assetListNewBackground");
				TelreVanMgr.GetInstance().UpdateZipState(DownloadConst.TelreVanStat.Finishing);

				mFileTotalSizeNewBackground = 0;
				if (m_assetListNewBackground != null)
				{
					m_assetListNewBackground.Clear();
				}
				m_assetListNewBackground = null;
			};

			if (IsNeedDownload)
			{
				Debug.LogError("IsNeedDownload  start download 散资源");
				// The state is switched to Download before the group starts, separating this pass
				// from the Init state set by StartBackgroundDownload.
				ResourcesManager.BgDownloadState = Cute.ResourcesManager.BackgroundDownloadState.Download;
				NtLogManager.GetInstance().onResStartUpdate();

				NtCaculateDownloadRate.UpdateCurTime();
				NtCaculateDownloadRate.SetDirtyFlag(true);
				NtCaculateDownloadRate.SetUpdateFileProgressFlag(true);
				NtCaculateDownloadRate.SetTotalBytes(mFileTotalSize);

				TelreVanMgr.GetInstance().UpdateZipState(DownloadConst.TelreVanStat.Downloading);
				UIManager.GetInstance().StartCoroutine(ResourcesManager.DownloadAssetGroup(m_assetList,clearStaticData, true, true));
			}
			else {
				clearStaticData.Call();
			}
		}
    }
}
