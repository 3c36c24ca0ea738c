/*
 * Two singletons used around patching and resource download at startup. NtUnzipProcessCenter picks
 * the folder each patch archive is extracted into. After a successful extraction, it records the
 * new asset hashes from the patch manifest, saves the patch's own hash and deletes the zip.
 * RecycleDownloadTest drives a title step: it initializes the manifest and can download zip
 * patches through TelreVanMgr. It then either downloads the asset list or wipes saved data and
 * asset files and resets the software. Its coroutine host must be supplied through
 * StartRecycleDownload or the public constructor before Start.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;
using Wizard;
using Wizard.Title;
using Cute;

namespace TelreVan
{
    using static Cute.Toolbox;
    /// <summary>
    /// Lazily created singleton with a private constructor; StartUnzip only stores the parameters.
    /// </summary>
    public class NtUnzipProcessCenter
    {
        #region 解压压缩包
        // 单例
        private static NtUnzipProcessCenter m_inst;
        // 是否正在解压
        public bool isUnzipingFiles;
        // 当前正在处理的下载需求
        private DownloadParams mParams;

        private NtUnzipProcessCenter()
        {

        }

        /// <summary>
        ///NtUnzipProcessCenter实例
        /// </summary>
        /// <returns></returns>
        public static NtUnzipProcessCenter GetInstance()
        {
            if (m_inst == null)
            {
                m_inst = new NtUnzipProcessCenter();
            }
            return m_inst;
        }

        public void StartUnzip(DownloadParams curParams)
        {
            mParams = curParams;
        }

        /// <summary>
        /// 解压成功后的信息更新
        /// </summary>
        /// <param name="name"></param>
        public void OnUnzipSuccess(AssetHandle handler)
        {

            // 更新对应的manifest信息
            this.UpdateHandlerInfo(handler);
            // Runs after UpdateHandlerInfo, so the patch hash is saved only if reading its
            // manifest did not throw; the key is filenameNoMD5().
            SavedataManager.SetString(handler.filenameNoMD5(), handler.curManifestDataHash);
            Debug.LogError("SavedataManager.SetString **OnUnzipSuccess handler.filenameNoMD5() = " + handler.filenameNoMD5() + " handler.curManifestDataHash = " + handler.curManifestDataHash);
            SavedataManager.Save();

            // 删除ZIP文件
            string local_zip_path = TelreVanMgr.GetInstance().BuildZipLocalPath(handler.BuildZipLocalPath(),handler.curManifestDataHash);

            // Built the same way as in NtUnzipCore.UnZip, so this removes the archive that was
            // just extracted; a missing file is ignored.
            if (File.Exists(local_zip_path))
            {
                File.Delete(local_zip_path);
            }
        }
        //解析补丁的Manifest文件获取对应的资源的hash记录
        public void UpdateHandlerInfo(AssetHandle handler)
        {
            // Expects the patch manifest inside the extraction folder, named after the patch name
            // cut at its first dot. For example, 'soundmanifest.zip' gives 'soundmanifest' in the
            // sound asset folder.
            string directoryName = GetUnZipPath(handler.filename);
            // A name without a dot makes IndexOf return -1 and Substring throw
            // ArgumentOutOfRangeException. A missing manifest file makes ReadAllText throw.
            int index = handler.filename.IndexOf(".");
            string manifestFileName = handler.filename.Substring(0, index);
            string patchManifestPath = Path.Combine(directoryName, manifestFileName);
            string textData = File.ReadAllText(patchManifestPath, Encoding.UTF8);

            if (!string.IsNullOrEmpty(textData))
            {
                ArrayList records = null;
                records = Cute.Utility.ConvertCSV(textData, false);

                Debug.LogError("*** patchManifestPath = " + patchManifestPath + "---- records.Count = " + records.Count);

                for (int i = 0; i < records.Count; i++)
                {
                    // Each CSV record is an ArrayList of strings; rows with fewer than four
                    // columns are logged and skipped.
                    string[] columns = (string[])((ArrayList)records[i]).ToArray(typeof(string));

                    if (columns.Length >= 4)
                    {
                        AssetHandle asstHandle = new AssetHandle(
                            columns[0],
                            columns[1],
                            columns[3],
                            null,
                            false,
                            false
                            );

                        // Mirrors the pre-delete condition in NtUnzipCore.UnzipFile, evaluated on
                        // this row's AssetHandle. The saved hash therefore follows the same
                        // tutorial rules as the file replacement.
                        if (!ResourceDownloader.needSkipTutorialZip && Wizard.Data.Load.data._userTutorial.NeedAllResource || (asstHandle == null || !asstHandle.isTutorialDownload))
                        {
                            // The key is the directory concatenated with the file name.
                            AssetManager.SaveLocalDatahash(asstHandle.directory + asstHandle.filename, asstHandle.curManifestDataHash);
                        }
                    }
                    else
                    {
                        Debug.LogError("Mainifest Config is Error");
                    }

                }
            }
        }
        //处理资源解压路径
        public string GetUnZipPath(string patchName)
        {
            // Matched by substring in this order, so a name containing both markers goes to the
            // sound folder; any other name uses the asset bundle folder.
            if (patchName.Contains("soundmanifest"))
            {
                return AssetManager.getAssetSavePath(AssetHandle.AssetType.Sound);
            }
            else if (patchName.Contains("moviemanifest"))
            {
                return AssetManager.getAssetSavePath(AssetHandle.AssetType.Movie);
            }
            else
            {
                return AssetManager.getAssetSavePath(AssetHandle.AssetType.AssetBundle);
            }
        }


        #endregion
    }




    /// <summary>
    /// Title step that exposes progress through the Is* flags. GetInstance shares one instance,
    /// while the public constructor creates a separate one with its coroutine host already set.
    /// </summary>
    public class RecycleDownloadTest : ITitleProc
    {

        // 单例
        private static RecycleDownloadTest m_inst;

        //资源列表
        private List<string> m_assetList = null;

        //压缩文件大小
        public long mFileTotalSize;
        /// <summary>
        /// Zip patches fetched before the asset list. mFileTotalSize goes both to
        /// StarDownLoadZipPatchList and to NtCaculateDownloadRate.SetTotalBytes.
        /// </summary>
        public List<AssetHandle> mZipPactchList = new List<AssetHandle>();

        /// <summary>
        /// Read only once the manifest has been checked; it decides whether a repeat Start fetches
        /// patches or finishes straight away.
        /// </summary>
        public bool isNeedDownloadPatch;


        private RecycleDownloadTest()
        {
        }

        public static RecycleDownloadTest GetInstance()
        {
            if (m_inst == null)
            {
                m_inst = new RecycleDownloadTest();
            }
            return m_inst;
        }

        //协程对象
        private MonoBehaviour m_coroutineObj;

        public RecycleDownloadTest(MonoBehaviour coroutineObj)
        {
            m_coroutineObj = coroutineObj;
        }

        /// <summary>
        /// Resets the cancel and downloaded flags, then continues in the CheckManifest callback; it
        /// relies on m_coroutineObj being set.
        /// </summary>
        public void Start()
        {
            IsCanceled = false;
            IsDownloaded = false;
            CheckManifest(m_coroutineObj, () =>
            {
                // During battle recovery only IsFinished is set; no download, wipe or reset
                // happens.
                if (UIManager.GetInstance().isBattleRecovery)
                {
                    IsFinished = true; // 断线重连时停止弹窗
                    return;
                }

                if (!IsNeedDownload)
                {
                    // When nothing needs downloading, saved data and asset files are still wiped
                    // and the software reset. ClearSystem and RebootSystem are called right after
                    // the font coroutine starts, not from its callback.
                    m_coroutineObj.StartCoroutine(FontChanger.FontChange(() =>
                    {
                        IsFinished = true; // 跳过资源更新过程
                    }));
                    ClearSystem();
                    RebootSystem();
                    return;
                }
                CustomPreference.SetShowAnnWhenStartGame(true); // 有补丁时 强制弹公告
                // 开始下载
                Action downFinishCallback = () =>
                {
                    TelreVanMgr.GetInstance().UpdateZipState(DownloadConst.TelreVanStat.Finishing);
                    ClearSystem();
                    RebootSystem();
                };

                // Keeps the screen awake (-1 is SleepTimeout.NeverSleep) and starts the
                // download-rate tracker with mFileTotalSize. It then marks TelreVan as Downloading
                // and runs DownloadAssetGroup. downFinishCallback later sets Finishing, wipes data
                // and resets.
                Action OnConfirm = () =>
                {
                    UnityEngine.Screen.sleepTimeout = (-1);
                    NtLogManager.GetInstance().onResStartUpdate();
                    UIManager.GetInstance().LoadingViewManager.CreateResourceDownload();// 创建资源更新界面

                    Zenvalor.NtCaculateDownloadRate.UpdateCurTime(); //更新当前时间
                    Zenvalor.NtCaculateDownloadRate.SetDirtyFlag(true);//标脏
                    Zenvalor.NtCaculateDownloadRate.SetUpdateFileProgressFlag(true);
                    Zenvalor.NtCaculateDownloadRate.SetTotalBytes(mFileTotalSize);//文件大小
                    TelreVanMgr.GetInstance().UpdateZipState(DownloadConst.TelreVanStat.Downloading);
                    m_coroutineObj.StartCoroutine(Toolbox.ResourcesManager.DownloadAssetGroup(m_assetList, downFinishCallback, true, true));
                };

                EventExtension.Call(OnConfirm);

            });
        }

        /// <summary>
        /// Reassigned on every CheckManifest call and captures that call's onFinished; it is also
        /// handed to TelreVanMgr.StarDownLoadZipPatchList.
        /// </summary>
        public System.Action benginDownload;

        /// <summary>
        /// On the first call, it initializes the manifest and resets the asset list and counters.
        /// benginDownload then sets IsNeedDownload from the list size and marks the manifest as
        /// checked. Later calls reuse that result. If isNeedDownloadPatch is set, patches go to
        /// TelreVanMgr when the patch list is non-empty, and benginDownload runs directly when it
        /// is empty. Otherwise onFinished runs with the earlier flags.
        /// </summary>
        private void CheckManifest(MonoBehaviour coroutineObj, Action onFinished)
        {
            benginDownload = delegate
            {
                IsNeedDownload = m_assetList.Count > 0 ? true : false;
                IsCheckedManifest = true;
                EventExtension.Call(onFinished);
            };
            Action OnConfirm = () =>
            {
                if (this.mZipPactchList.Count > 0)
                {
                    TelreVanMgr.GetInstance().StarDownLoadZipPatchList(null, m_coroutineObj, this.mZipPactchList,this.mFileTotalSize, benginDownload,false,true);
                }
                else
                {
                    benginDownload.Invoke();
                }
            };
            if (IsCheckedManifest)
            {
                if (isNeedDownloadPatch)
                {
                    EventExtension.Call(OnConfirm);
                }
                else
                {
                    EventExtension.Call(onFinished);
                }
            }
            else
            {
                coroutineObj.StartCoroutine(AssetManager.InitializeManifest(() =>
                {
                    m_assetList = new List<string>(); // 计算文件和被动资源
                    Zenvalor.NtCaculateDownloadRate.ResetDownloadInfo();
                    ResourcesManager.ClearLoadCount(); // 计算资源量，每次都清计数
                    benginDownload.Invoke();
                }, false));
            }

        }

        /// <summary>
        /// 是否已确认需要大包
        /// </summary>
        public bool IsCheckedManifest { get; private set; }
        /// <summary>
        /// 需要下载
        /// </summary>
        public bool IsNeedDownload { get; private set; }
        /// <summary>
        /// 已完成
        /// </summary>
        public bool IsFinished { get; private set; }
        /// <summary>
        /// 已取消
        /// </summary>
        public bool IsCanceled { get; set; }
        /// <summary>
        /// 已开始下载
        /// </summary>
        public bool IsDownloaded { get; private set; }

        /// <summary>
        /// Only stores the coroutine host used by Start; call it on the GetInstance instance before
        /// Start.
        /// </summary>
        public void StartRecycleDownload(MonoBehaviour coroutine)
        {
            m_coroutineObj = coroutine;
        }

        /// <summary>
        ///  系统清理
        /// </summary>
        private void ClearSystem()
        {
            // 删除加速器SETTING数据，先要删设置，再删asset，不然拿不到path
            Certification.InitializeFileds();
            // Each deletion is logged through NtDRPF.SendCacheDeleteLog just before it happens.
            BrivoRix.NtDRPF.SendCacheDeleteLog("[RecycleDownloadTest] ClearSystem Cute.Toolbox.SavedataManager.DeleteAll()");
            SavedataManager.DeleteAll();
            BrivoRix.NtDRPF.SendCacheDeleteLog("[RecycleDownloadTest] ClearSystem Toolbox.AssetManager.ClearAllAssetFile()");
            AssetManager.ClearAllAssetFile();
        }

        private void RebootSystem()
        {
            DebugInfo.Info.autoTitleStart = true;

            SoftwareReset.exec(null);// ソフトウェアリセット
        }

    }
}
