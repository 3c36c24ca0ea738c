using System;
using UnityEngine;

namespace Zenvalor
{
    /// <summary>
    /// Progress of the resource download for the loading screens: bytes of the finished files
    /// plus those of the file under way, against the total, and the rate since the last reset.
    /// </summary>
    public static class NtCaculateDownloadRate
    {
        /// <summary>Bytes of the file under way so far, and its size, for the single-file bar.</summary>
        public static long mCurSingleProgressIndex;
        public static long mTotalSingleProgressCount;

        /// <summary>Bytes of the files finished so far.</summary>
        public static long hasDownloadedBytes;

        private static long s_totalBytes;
        private static long s_currentFileBytes;
        private static bool s_isUpdateFileProgress;
        private static bool s_isDirty;
        private static float s_startTime;
        private static long s_bytesAtStart;

        public static void ResetDownloadInfo()
        {
            hasDownloadedBytes = 0;
            s_currentFileBytes = 0;
            s_totalBytes = 0;
            ResetSigleProgressBar();
            UpdateCurTime();
        }

        public static void ResetSigleProgressBar()
        {
            mCurSingleProgressIndex = 0;
            mTotalSingleProgressCount = 0;
        }

        public static void SetTotalBytes(long totalBytes)
        {
            s_totalBytes = totalBytes;
        }

        /// <summary>Starts the rate's clock again from now and the bytes done now.</summary>
        public static void UpdateCurTime()
        {
            s_startTime = Time.realtimeSinceStartup;
            s_bytesAtStart = hasDownloadedBytes + s_currentFileBytes;
        }

        /// <summary>Marks the shown values out of date.</summary>
        public static void SetDirtyFlag(bool isDirty)
        {
            s_isDirty = isDirty;
        }

        public static bool IsDirty()
        {
            return s_isDirty;
        }

        public static void SetUpdateFileProgressFlag(bool isUpdate)
        {
            s_isUpdateFileProgress = isUpdate;
        }

        public static bool GetFileProgressFlag()
        {
            return s_isUpdateFileProgress;
        }

        /// <summary>A file is finished: its bytes count as done, and the next file starts at 0.</summary>
        public static void AddDonwloadBytes(long bytes)
        {
            hasDownloadedBytes += bytes;
            s_currentFileBytes = 0;
            s_isDirty = true;
        }

        public static void UpdateCurrrenFileHasDownload(long bytes)
        {
            s_currentFileBytes = bytes;
            s_isDirty = true;
        }

        /// <summary>Done against the total, 0 to 1 (past 1 when the total was too small).</summary>
        public static float GetTotalDownloadPercent()
        {
            return s_totalBytes <= 0 ? 0f : (hasDownloadedBytes + s_currentFileBytes) / (float)s_totalBytes;
        }

        /// <summary>The file under way, 0 to 100.</summary>
        public static float GetSingleBarProgress()
        {
            return mTotalSingleProgressCount <= 0 ? 0f : Math.Min(100f, mCurSingleProgressIndex * 100f / mTotalSingleProgressCount);
        }

        /// <summary>KB per second since the clock was last started.</summary>
        public static float GetDownloadRate()
        {
            float seconds = Time.realtimeSinceStartup - s_startTime;
            if (seconds <= 0f)
            {
                return 0f;
            }
            return (float)Math.Round((hasDownloadedBytes + s_currentFileBytes - s_bytesAtStart) / 1024f / seconds, 1);
        }

        /// <summary>"done / total", e.g. "1.5MB/20.3MB".</summary>
        public static string GetTotalBytesStr()
        {
            return GetFromatBytesStr(hasDownloadedBytes + s_currentFileBytes) + "/" + GetFromatBytesStr(s_totalBytes);
        }

        public static string GetFromatBytesStr(long bytes)
        {
            return Cute.AssetManager.GetSuffixByDigit(bytes);
        }
    }
}
