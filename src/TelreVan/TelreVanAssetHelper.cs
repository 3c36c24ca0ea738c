/*
 * Extracts downloaded patch zip archives into the local asset folders. NtUnzip is the entry point:
 * UnzipStart records the MonoBehaviour that runs coroutines and creates an NtUnZipHandler, whose
 * Start registers it and hands a new NtUnzipCore to DownloadLoom.RunAsync. Handlers and cores sit
 * in two dictionaries under the same key, the hash of the asset's zip URL, so one archive has at
 * most one registered job. NtUnzipCore reads the archive entry by entry, writes each file through
 * a temporary copy, and reports progress and results through callbacks queued with
 * DownloadLoom.QueueOnMainThread. Stop and Clear set the core's Interrupted flag, which the
 * extraction loop checks before each entry.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using BrivoRix.Unity3d;
using Zenvalor;
using System.Collections.Generic;
using Application = UnityEngine.Application;
using Cute;
using ICSharpCode.SharpZipLib.Zip;
namespace TelreVan
{
    /// <summary>
    /// Lazily created singleton that holds every registered extraction job, keyed by zip-URL hash.
    /// </summary>
    public class NtUnzip
    {
        private static string TAG = "NtUnzip";
        // instance
        private static NtUnzip instance;
        //协程对象
        private MonoBehaviour mCoroutineObj;
        /// <summary>
        /// Uses the same key as HandlerInstances; Start adds an entry together with its handler,
        /// and Finish or Clear removes it.
        /// </summary>
        private Dictionary<int,NtUnzipCore> CoreInstances = new Dictionary<int, NtUnzipCore>();
        private Dictionary<int, NtUnZipHandler> HandlerInstances = new Dictionary<int, NtUnZipHandler>();
        //single instance
        public static NtUnzip Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new NtUnzip();
                }
                return instance;
            }
        }
        /// <summary>
        /// Flags every registered core as interrupted and closes its current stream, then forgets
        /// all jobs and the coroutine host. Start dereferences mCoroutineObj, so a handler started
        /// after Clear without a new UnzipStart call throws NullReferenceException.
        /// </summary>
        public void Clear()
        {
            if (CoreInstances != null)
            {
                var keyEnumerator = CoreInstances.Keys.GetEnumerator();
                while (keyEnumerator.MoveNext())
                {
                    CoreInstances[keyEnumerator.Current].Interrupted = true;
                    CoreInstances[keyEnumerator.Current].CloseStream();
                    
                }
            }
            CoreInstances.Clear();
            HandlerInstances.Clear();
            mCoroutineObj = null;
        }
        /// <summary>
        /// Always overwrites the stored coroutine host, even when it returns an existing job. If a
        /// job for the same zip URL is already registered, that handler is returned and
        /// unzipCallback is ignored. Otherwise a new handler is created and started, and it
        /// registers itself through Start.
        /// </summary>
        public NtUnZipHandler UnzipStart(Cute.AssetHandle pParams, MonoBehaviour coroutineObj,Action<Code,AssetHandle,string> unzipCallback = null)
        {
            mCoroutineObj = coroutineObj;
            // Same key as NtUnZipHandler.GetHashCode, so the lookup here matches what Start
            // stores.
            int hashcode = pParams.BuildZipURL().GetHashCode();
            if (HandlerInstances.ContainsKey(hashcode))
            {
               return HandlerInstances[hashcode];
            }
            var handler = new NtUnZipHandler(pParams, unzipCallback);
            handler.Start();
            return handler;
        }
        /// <summary>
        /// Registers the handler, marks it OnGoing and runs the core's UnZip through
        /// DownloadLoom.RunAsync on mCoroutineObj. The core gets null pre- and post-unzip
        /// callbacks, so only the final result callback reaches the caller. A second Start for the
        /// same URL only logs an error.
        /// </summary>
        public void Start(NtUnZipHandler handler)
        {
            int hashcode = handler.GetHashCode();
            if (!HandlerInstances.ContainsKey(hashcode))
            {
                HandlerInstances.Add(hashcode, handler);
                handler.Status = UnZipStat.OnGoing;
                NtUnzipCore core = new NtUnzipCore(
                        handler.mParams,
                        null,
                        null,
                        handler.mUnzipCallback);
                CoreInstances.Add(hashcode, core);
                mCoroutineObj.StartCoroutine(DownloadLoom.RunAsync(core.UnZip));
            }
            else
            {
                Debug.LogError(TAG + " already has handler " + hashcode);
            }
        }
        /// <summary>
        /// Marks the handler Finished and drops both entries for the hash; unknown hashes are
        /// ignored. Until this runs, UnzipStart for the same URL keeps returning the registered
        /// handler instead of starting a new extraction.
        /// </summary>
        public void Finish(Code code,int hashcode)
        {
            if (HandlerInstances.ContainsKey(hashcode))
            {
                HandlerInstances[hashcode].Status = UnZipStat.Finished;
                HandlerInstances.Remove(hashcode);
            }
            if (CoreInstances.ContainsKey(hashcode))
            {
                CoreInstances.Remove(hashcode);
            }                
        }
        /// <summary>
        /// Only requests interruption. The core stops before its next entry and reports
        /// UnZipCoreError, while both dictionary entries stay until Finish.
        /// </summary>
        public void Stop(NtUnZipHandler handler)
        {
            int hashcode = handler.GetHashCode();
            if (CoreInstances.ContainsKey(hashcode))
            {
                CoreInstances[hashcode].Interrupted = true;
            }
        }
    }
    /// <summary>
    /// Optional per-entry hooks; OnPreUnzip accepts every entry. NtUnzipCore.UnzipFile writes
    /// entries only when no instance of this class is passed to it.
    /// </summary>
    public class UnzipCallback
    {
        /// <summary>
        ///   解压缩文件前调用回调函数
        /// </summary>
        public Action<ZipEntry>    OnPostUnzip;            //回调

        /// <summary>
        ///  解压缩完成压回调函数
        /// </summary>
        public Action<Code, string>        OnFinished;     // 回调解压结果, code ， 以及错误文件

        /// <summary>
        ///  解压缩文件前调用回调函数
        /// </summary>
        public bool OnPreUnzip(ZipEntry _entry)
        {
           return  true;
        }
    }
    

    /// <summary>
    /// Extracts the zip archive of one asset handle. It keeps the stream it is reading so that
    /// CloseStream can release it from outside.
    /// </summary>
    public class NtUnzipCore
    {
        /// <summary>
        /// Set by NtUnzip.Stop and Clear while UnZip runs, and checked only between entries.
        /// </summary>
        public bool Interrupted { get; set; }
        /// <summary>
        /// Static, so the per-entry file replacement is serialised across every core in the
        /// process, not just within one job.
        /// </summary>
        static object _locker = new object();

        private Cute.AssetHandle mCurAssetsHandler;
        
        //解压文件前回调
        private Action<long, Cute.AssetHandle> mPreUnzipCallBack;
        //解压文件结束回调
        private Action<Code, Cute.AssetHandle, string> mUnzipCallBack;

        //设置压缩包的数目
        private Action<long, string> mPostUnzipCallBack;

        //解压缩对象
        private UnzipCallback mUnzipObj = null;

        /// <summary>
        /// Stream of the current extraction; CloseStream closes and clears it after success,
        /// failure or interruption.
        /// </summary>
        private Stream mCurStream = null;
        /// <summary>
        /// ZipConstants.DefaultCodePage is a static SharpZipLib setting, so constructing any core
        /// changes entry-name decoding for every later zip read in the process.
        /// </summary>
        public NtUnzipCore(
            Cute.AssetHandle handler,
            Action<long, Cute.AssetHandle> PreUnzipCallBack,
            Action<long, string> PostUnzipCallBack,
            Action<Code, Cute.AssetHandle,string> unzipcallBack = null)
        {
            //解压加载的中文问题。
            ZipConstants.DefaultCodePage = Encoding.UTF8.CodePage;
            mCurAssetsHandler = handler;
            mUnzipCallBack = unzipcallBack;
            mPreUnzipCallBack = PreUnzipCallBack;
            mPostUnzipCallBack = PostUnzipCallBack;
        }

        /// <summary>
        /// Called by DownloadLoom.RunAsync. TelreVanMgr builds the archive path from the handle's
        /// local zip path and manifest hash, the same way NtUnzipProcessCenter.OnUnzipSuccess
        /// builds it to delete the zip. GetUnZipPath picks the target folder from the handle's file
        /// name. No password is passed and mUnzipObj stays null, so every entry that passes the
        /// filters is written.
        /// </summary>
        public void UnZip()
        {
            if (mCurAssetsHandler == null)
            {
                Debug.LogError("NtUnzipCore hanlder is null!");
                OnUnZipFinised(Code.UnZipHanlderError, "NtUnzipCore hanlder is null!");
                return;
            }
    
            string zipPath = TelreVanMgr.GetInstance().BuildZipLocalPath(mCurAssetsHandler.BuildZipLocalPath(),mCurAssetsHandler.curManifestDataHash);

            UnzipFile(zipPath, NtUnzipProcessCenter.GetInstance().GetUnZipPath(mCurAssetsHandler.filename), null, mUnzipObj);
        }

        #region 解压压缩包修改
        /// <summary>
        /// Reports the archive's total entry count to mPreUnzipCallBack through the main-thread
        /// queue; nothing happens when that callback is null.
        /// </summary>
        private void OnPostUnzip(long count)
        {
            if (mPreUnzipCallBack != null)
            {
                DownloadLoom.QueueOnMainThread(() => mPreUnzipCallBack.Invoke(count, mCurAssetsHandler));
            }
        }

        /// <summary>
        /// Every outcome, success or error, goes through here. The result callback is queued with
        /// DownloadLoom.QueueOnMainThread instead of being invoked directly.
        /// </summary>
        private void OnUnZipFinised(Code code, string errorText)
        {
            if (mUnzipCallBack != null)
            {
                DownloadLoom.QueueOnMainThread(() => mUnzipCallBack.Invoke(code, mCurAssetsHandler, errorText));
            }
        }


        /// <summary>
        /// Reports the running count of written file entries and the target path of the latest one.
        /// </summary>
        private void OnPostUnZip(long indexCount, string fileName)
        {
            if (mPostUnzipCallBack != null)
            {
                DownloadLoom.QueueOnMainThread(() => mPostUnzipCallBack.Invoke(indexCount, fileName));
            }
        }
        #endregion
        #region 解压zip文件
        /// <summary>
        /// 解压缩一个 zip 文件。
        /// </summary>
        /// <param name="_filePathName">要解压缩的 Zip 文件路径及文件名</param>
        /// <param name="_outputPath">解压缩后文件的存放路径</param>
        /// <param name="_password">解压密码 当为null时没有</param>
        public bool UnzipFile(
            string _filePathName,
            string _outputPath,
            string _password = null,UnzipCallback _unzipCallback = null)
        {
            // Opens the archive twice: the first stream is read only to count entries, and that
            // count is reported before the second stream is extracted. An empty path reports
            // UnZipFileNameError. Any exception from opening, counting, or escaping the stream
            // overload becomes UnZipOpenFileError unless DownloadLoom.isHasBeendDestory is set.
            // The finally block closes whatever stream is still held.
            if (string.IsNullOrEmpty(_filePathName) || string.IsNullOrEmpty(_outputPath))
            {
                OnUnZipFinised(Code.UnZipFileNameError, ("file Name is null"));
                return false;
            }

            try
            {
                long count = GetZipCount(File.OpenRead(_filePathName));
                OnPostUnzip(count);
                return UnzipFile(File.OpenRead(_filePathName), _outputPath, _password, _unzipCallback);
            }
            catch (Exception e)
            {
                if (!DownloadLoom.isHasBeendDestory)
                {
                    Debug.LogError("[ZipUtility.UnzipFile]: " + e.ToString());
                    OnUnZipFinised(Code.UnZipOpenFileError, e.ToString());
                }
                return false;
            }
            finally
            {
                CloseStream();
            }
        }

        /// <summary>
        /// Reads the count from the ZipFile directory and closes the stream it was given, so the
        /// caller cannot reuse it. Directory entries are counted too: an archive with 2 folders and
        /// 10 files reports 12, but per-file progress reaches at most 10.
        /// </summary>
        public long GetZipCount(Stream _inputStream)
        {
            ZipFile zip = new ZipFile(_inputStream);
            long count = zip.Count;
            zip.Close();
            _inputStream.Close(); _inputStream = null;
            return count;
        }

        /// <summary>
        /// 解压缩一个 zip 文件。
        /// </summary>
        /// <param name="_inputStream">要解压缩的 Zip Stream</param>
        /// <param name="_outputPath">解压缩后文件的存放路径</param>
        /// <param name="_password">解压密码 当为null时没有</param>
        public bool UnzipFile(
            Stream _inputStream,
            string _outputPath,
            string _password = null,UnzipCallback _unzipCallback = null)
        {
            // Returns true only when the loop ends without interruption or a per-entry error.
            // Exceptions thrown outside the per-entry try, such as from GetNextEntry, propagate to
            // the caller.
            if (_inputStream == null || string.IsNullOrEmpty(_outputPath))
            {
                OnUnZipFinised(Code.UnZipFileStreamError, "_inputStream or _outputPath is null");
                return false;
            }

            // Stored so that CloseStream, Clear and the finalizer can close it while the loop is
            // still running.
            mCurStream = _inputStream;

            if (!Directory.Exists(_outputPath))
            {
                Directory.CreateDirectory(_outputPath);
            }

            long queueCount = 0;
            // Seek needs a seekable stream; the FileStream from the path overload is one.
            _inputStream.Seek(0, SeekOrigin.Begin);
            using (ZipInputStream zipInputStream = new ZipInputStream(_inputStream))
            {
                if (!string.IsNullOrEmpty(_password))
                {
                    zipInputStream.Password = _password;
                }

                ZipEntry fileEntry = null;
                // Interrupted is tested before GetNextEntry, so a stop request lets the current
                // file finish and skips all later entries.
                while (!Interrupted && (fileEntry = zipInputStream.GetNextEntry()) != null)
                {

                    // Entries are skipped without a log in three cases: the name is empty, an
                    // UnzipCallback was supplied, or the name contains card_shader_common.unity3d.
                    // Skipped entries do not add to queueCount.
                    if (!string.IsNullOrEmpty(fileEntry.Name) 
                    && _unzipCallback == null   
                    && !fileEntry.Name.Contains("card_shader_common.unity3d"))
                    {
                        string path = Path.Combine(_outputPath, fileEntry.Name);

                        // Rejects names that resolve outside the output folder. For example,
                        // '../x' under '/data/out' becomes '/data/x', so it is logged and skipped.
                        if (!IsPathInsideFolder(_outputPath, path))
                        {
                            Debug.LogError("[NtUnZipCore] skip entry outside output path: " + fileEntry.Name);
                            continue;
                        }

                        if (fileEntry.IsDirectory)
                        {
                            Directory.CreateDirectory(path);
                            continue;
                        }
                        else
                        {
                            // Each file goes to path + '.Temp' and is moved into place only after
                            // the entry has been read to its end. A leftover temp file from an
                            // earlier run is deleted first.
                            string tempPath = path + ".Temp";
                            queueCount++;
                            try
                            {
                                lock (_locker)
                                {
                                    if (File.Exists(tempPath))
                                    {
                                        File.Delete(tempPath);
                                    }
                                    // This handle, looked up by entry name, decides the tutorial
                                    // handling below; a null handle is treated as a non-tutorial
                                    // asset.
                                    AssetHandle assetHandle = Cute.Toolbox.AssetManager.GetAssetHandle(fileEntry.Name, true);
                                    if (File.Exists(path))
                                    {
                                        // && binds tighter than ||. The existing file is deleted
                                        // when tutorial skipping is off and all resources are
                                        // needed, or when the entry is not a tutorial download.
                                        // Example: with NeedAllResource false, a tutorial asset
                                        // keeps its old file here.
                                        if (!Wizard.Title.ResourceDownloader.needSkipTutorialZip && Wizard.Data.Load.data._userTutorial.NeedAllResource || (assetHandle == null || !assetHandle.isTutorialDownload))
                                        {
                                            File.Delete(path);
                                        }
                                    }
                                    string dirPath = Path.GetDirectoryName(tempPath);
                                    if (!Directory.Exists(dirPath))
                                    {
                                        Directory.CreateDirectory(dirPath);
                                    }
                                    using (FileStream fileStream = File.Open(tempPath, FileMode.Create, FileAccess.ReadWrite))
                                    {
                                        // Reads in 1024-byte chunks. Read returns 0 at the end of
                                        // the current entry, not at the end of the archive.
                                        byte[] data = new byte[1024];

                                        while (true)
                                        {
                                            int dataLength = zipInputStream.Read(data, 0, data.Length);
                                            if (dataLength > 0)
                                            {
                                                fileStream.Write(data, 0, dataLength);
                                            }
                                            else
                                            {
                                                break;
                                            }
                                        }
                                        // Progress is reported for every written entry, including
                                        // ones whose temp file is discarded below.
                                        OnPostUnZip(queueCount, path);
                                        fileStream.Close();

                                        // Decides what happens to the temp file. Without
                                        // NeedAllResource, non-tutorial entries replace the target
                                        // and tutorial entries are discarded. With
                                        // NeedAllResource, tutorial entries are discarded only
                                        // when needSkipTutorialZip is set, and everything else
                                        // replaces the target.
                                        if (!Wizard.Data.Load.data._userTutorial.NeedAllResource)
                                        {
                                            if (assetHandle == null || !assetHandle.isTutorialDownload)
                                            {
                                                if (File.Exists(path))
                                                {
                                                    File.Delete(path);
                                                }
                                                File.Move(tempPath, path);
                                            }
                                            else if (File.Exists(tempPath))
                                            {
                                                File.Delete(tempPath);
                                            }
                                        }
                                        else if (Wizard.Title.ResourceDownloader.needSkipTutorialZip && assetHandle != null && assetHandle.isTutorialDownload)
                                        {
                                            if (File.Exists(tempPath))
                                            {
                                                File.Delete(tempPath);
                                            }
                                        }
                                        else
                                        {
                                            if (File.Exists(path))
                                            {
                                                File.Delete(path);
                                            }
                                            File.Move(tempPath, path);
                                        }
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                // A failure on one entry aborts the whole archive. The stream is
                                // closed and UnZipCoreError is reported unless
                                // DownloadLoom.isHasBeendDestory is set. Files already moved into
                                // place stay on disk.
                                CloseStream();
                                if (!DownloadLoom.isHasBeendDestory)
                                {
                                    Debug.LogError("[NtUnZipCore Error]: " + e.ToString());
                                    OnUnZipFinised(Code.UnZipCoreError, e.ToString());
                                }
                                return false;
                            }
                        }
                    }
                    
                }
            }
            CloseStream();
            // An interruption is also reported as UnZipCoreError; only its text, 'Unzip
            // interrupted', tells it apart from per-entry errors.
            if (Interrupted)
            {
                if (!DownloadLoom.isHasBeendDestory)
                {
                    OnUnZipFinised(Code.UnZipCoreError, "Unzip interrupted");
                }
                return false;
            }
            Debug.LogError("OnUnZipFinised-----");
            // Success is reported even when every entry was skipped by the filters above.
            OnUnZipFinised(Code.UnZipSucess, ("Unzip success"));
            return true;
        }

        /// <summary>
        /// Compares absolute paths ordinally, so the check is case-sensitive. A separator is
        /// appended to the base, so '/data/outer/x' does not pass for base '/data/out'. The second
        /// test accepts the base folder itself, such as an entry that resolves to '/data/out'.
        /// </summary>
        private static bool IsPathInsideFolder(string baseDir, string path)
        {
            string root = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(path);
            return full.StartsWith(root, StringComparison.Ordinal)
                || string.Equals(full.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar, root, StringComparison.Ordinal);
        }

        #endregion
        /// <summary>
        /// Safe to call repeatedly, because the field is cleared after closing. Later calls from
        /// the finally block, Clear or the finalizer do nothing.
        /// </summary>
        public void CloseStream()
        {
            if (mCurStream != null)
            {
                mCurStream.Close();
                mCurStream = null;
            }
        }

        ~NtUnzipCore()
        {
            CloseStream();
        }
    }


    /// <summary>
    /// Caller-side handle for one extraction. Status moves from UnHandle to OnGoing in
    /// NtUnzip.Start and to Finished in NtUnzip.Finish.
    /// </summary>
    public class NtUnZipHandler
    {
       private static string TAG = "NtUnZipHandler";
       public Cute.AssetHandle mParams;
       public UnZipStat Status;
       public Action<Code,AssetHandle,string>  mUnzipCallback;
       public NtUnZipHandler(Cute.AssetHandle mParams,Action<Code, AssetHandle, string>   unzipCallback)
       {
           this.mParams = mParams;
           this.Status = UnZipStat.UnHandle;
           this.mUnzipCallback = unzipCallback;
       }

       /// <summary>
       /// Equal zip URLs give equal hashes, and this is the key NtUnzip uses, so two handler
       /// objects for the same URL count as one job. mParams must be non-null.
       /// </summary>
       public override int GetHashCode()
       {
           return mParams.BuildZipURL().GetHashCode();
       }

       /// <summary>
       /// Does nothing and returns false while OnGoing. A Finished handler can be started again,
       /// which registers a fresh core.
       /// </summary>
       public bool Start()
       {
           if (UnZipStat.OnGoing == this.Status)
           {
               return false;
           }
           NtUnzip.Instance.Start(this);
           return true;
       }

       /// <summary>
       /// Does not change Status. It returns false only when Status is already Stop; otherwise it
       /// asks NtUnzip to interrupt the core, which has no effect if the job is not registered.
       /// </summary>
       public bool Stop()
       {
           if (UnZipStat.Stop == this.Status)
           {
               return false;
           }
           NtUnzip.Instance.Stop(this);
           return true;
       }

    }
}
