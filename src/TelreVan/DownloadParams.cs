using System;
using Cute;

namespace TelreVan
{
    /// <summary>
    /// What one download needs: where from, where to, the size and md5 the manifest gives, and
    /// the calls on start (total bytes), progress (bytes so far) and finish.
    /// </summary>
    public class DownloadParams
    {
        public string url;
        public string path;
        public long size;
        public string md5;
        public Action<long> onStart;
        public Action<long> onProgress;
        public Action<TelreVanMgr.Code, long, string, int> onFinish;

        /// <summary>The manifest entry downloaded; its zip is unpacked once it is on disk.</summary>
        public AssetHandle mAssetsHanlder;

        public DownloadParams(string url, string path, long size, string md5, Action<long> onStart, Action<long> onProgress, Action<TelreVanMgr.Code, long, string, int> onFinish)
        {
            this.url = url;
            this.path = path;
            this.size = size;
            this.md5 = md5;
            this.onStart = onStart;
            this.onProgress = onProgress;
            this.onFinish = onFinish;
        }
    }
}
