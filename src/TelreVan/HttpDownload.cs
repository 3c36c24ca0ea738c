/*
 * A worker task fetches the file while a coroutine on the given MonoBehaviour polls it every frame
 * and reports progress from a shared byte counter. When the fetch ends, the coroutine checks the
 * HTTP status, the size and the md5 in turn and stops at the first failure; otherwise it hands off
 * to NtUnzip and maps its result onto TelreVanMgr codes. Each run calls onFinish at most once, and
 * a cancelled run calls it never. Each DownloadStart cancels the run before it.
 */
using System;
using System.Collections;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace TelreVan
{
    /// <summary>
    /// Downloads one patch zip at a time to the path named by its md5, checks its size and md5,
    /// then has NtUnzip unpack it; the finish call reports UnZipSucess or the first error.
    /// </summary>
    public class HttpDownload
    {
        /// <summary>
        /// Created lazily on first access, with no locking.
        /// </summary>
        private static HttpDownload s_instance;
        /// <summary>
        /// One client serves every download and is never disposed.
        /// </summary>
        private static readonly HttpClient s_client = new HttpClient();

        /// <summary>
        /// Token source of the running download; it is null when no download has started or after
        /// Clear.
        /// </summary>
        private CancellationTokenSource _cancel;
        /// <summary>
        /// The worker writes it with Interlocked.Add and the coroutine reads it with
        /// Interlocked.Read, so the 64-bit count is never seen half-written.
        /// </summary>
        private long _downloadedBytes;

        public static HttpDownload Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new HttpDownload();
                }
                return s_instance;
            }
        }

        public void DownloadStart(DownloadParams param, MonoBehaviour coroutineObj)
        {
            // Cancels any earlier download first, so only one token is live.
            Clear();
            _cancel = new CancellationTokenSource();
            coroutineObj.StartCoroutine(Download(param, coroutineObj, _cancel.Token));
        }

        /// <summary>Stops the download under way; its partial file is left for the caller to delete.</summary>
        public void Clear()
        {
            if (_cancel != null)
            {
                _cancel.Cancel();
                _cancel = null;
            }
        }

        private IEnumerator Download(DownloadParams param, MonoBehaviour coroutineObj, CancellationToken token)
        {
            string zipPath = TelreVanMgr.GetInstance().BuildZipLocalPath(param.path, param.md5);
            _downloadedBytes = 0;
            int httpCode = 0;
            if (param.onStart != null)
            {
                param.onStart(param.size);
            }

            // The blocking fetch runs on the thread pool; if the token is already cancelled, the
            // task ends cancelled without running.
            Task<int> task = Task.Run(() => Fetch(param.url, zipPath, token), token);
            // Polled once per frame, and onProgress gets the running byte count each time.
            while (!task.IsCompleted)
            {
                if (param.onProgress != null)
                {
                    param.onProgress(Interlocked.Read(ref _downloadedBytes));
                }
                yield return null;
            }
            // A cancelled download ends silently, with no onFinish, and any partial file stays.
            if (token.IsCancellationRequested)
            {
                yield break;
            }

            TelreVanMgr.Code code = TelreVanMgr.Code.None;
            string message = "";
            if (task.Status != TaskStatus.RanToCompletion)
            {
                code = TelreVanMgr.Code.LinkError;
                // GetBaseException unwraps the AggregateException that the .Result calls raise, so
                // the message is that of the underlying error.
                message = task.Exception != null ? task.Exception.GetBaseException().Message : "download failed";
            }
            else
            {
                httpCode = task.Result;
                // The first failure wins, in this order: redirect, any other non-200 status, size
                // mismatch, md5 mismatch; a size of 0 or less skips the size check and an empty
                // md5 skips the hash. For example, a 200 response of 1000 bytes with param.size
                // 1024 gives SizeError without hashing.
                if (httpCode == 301 || httpCode == 302)
                {
                    code = TelreVanMgr.Code.RedirectError;
                }
                else if (httpCode != 200)
                {
                    code = TelreVanMgr.Code.LinkError;
                }
                else if (param.size > 0 && new FileInfo(zipPath).Length != param.size)
                {
                    code = TelreVanMgr.Code.SizeError;
                }
                else if (!string.IsNullOrEmpty(param.md5) && !string.Equals(FileMd5(zipPath), param.md5, StringComparison.OrdinalIgnoreCase))
                {
                    code = TelreVanMgr.Code.MD5Error;
                }
                // The message carries the status even when every check passes.
                message = "HTTP " + httpCode;
            }
            // A final progress report, since polling may have stopped before the last chunk was
            // counted.
            if (param.onProgress != null)
            {
                param.onProgress(_downloadedBytes);
            }

            // If every check passed but there is no assets handler, there is nothing to unzip, so
            // InvalidParams is reported instead of success.
            if (code != TelreVanMgr.Code.None || param.mAssetsHanlder == null)
            {
                if (param.onFinish != null)
                {
                    param.onFinish(code == TelreVanMgr.Code.None ? TelreVanMgr.Code.InvalidParams : code, _downloadedBytes, message, httpCode);
                }
                yield break;
            }

            // Copied into a local, so the unzip callback reports this download's count even if a
            // later DownloadStart resets the shared field.
            long bytes = _downloadedBytes;
            NtUnzip.Instance.UnzipStart(param.mAssetsHanlder, coroutineObj, (unzipCode, handle, error) =>
            {
                if (param.onFinish != null)
                {
                    // The unpacker has its own codes; the same names are passed on, any other as a failed unzip.
                    TelreVanMgr.Code finishCode;
                    // Matching is by name and is case-sensitive, so an unzip code named
                    // UnZipSucess becomes the TelreVanMgr code of the same name.
                    if (!Enum.TryParse(unzipCode.ToString(), out finishCode))
                    {
                        finishCode = TelreVanMgr.Code.UnZipFail;
                    }
                    param.onFinish(finishCode, bytes, error, httpCode);
                }
            });
        }

        private int Fetch(string url, string path, CancellationToken token)
        {
            // ResponseHeadersRead returns once the headers arrive, so the body streams to disk
            // instead of being buffered; .Result blocks this worker thread, not the coroutine.
            using (HttpResponseMessage response = s_client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, token).Result)
            {
                int status = (int)response.StatusCode;
                // A non-200 status returns before any file is created, so an existing file at the
                // path is left as it was.
                if (status != 200)
                {
                    return status;
                }
                // Creates any missing parent folders; File.Create then truncates an existing file.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                using (Stream input = response.Content.ReadAsStreamAsync().Result)
                using (FileStream output = File.Create(path))
                {
                    // The copy goes chunk by chunk so that the progress count grows during the
                    // download.
                    byte[] buffer = new byte[81920];
                    int read;
                    while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        // Checked after each read, so a cancel stops the copy at the next chunk by
                        // throwing and leaves a partial file.
                        token.ThrowIfCancellationRequested();
                        output.Write(buffer, 0, read);
                        Interlocked.Add(ref _downloadedBytes, read);
                    }
                }
                return status;
            }
        }

        private static string FileMd5(string path)
        {
            using (MD5 md5 = MD5.Create())
            using (FileStream stream = File.OpenRead(path))
            {
                // Hex digest without dashes, in lower case; for example the bytes 0A FF become
                // 0aff, and the caller compares it ignoring case.
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToLowerInvariant();
            }
        }
    }
}
