/*
 * Wraps Unity's Social API for achievements behind static methods that report results through one
 * shared callback object. Initialize stores that callback, and every later call reads it. The
 * report methods send progress and forward the success flag to the callback if one is set. The
 * load methods do nothing until a callback exists, because the callback's own methods are what
 * receive the loaded data.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using static Cute.Toolbox;

namespace Cute
{
    /// <summary>
    /// 実績管理クラス
    /// </summary>
    public static class AchievementManager {

        /// <summary>
        /// Shared by every method here. It stays null until Initialize runs.
        /// </summary>
        private static IAchievementCallback mCallback;

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="callback"></param>
        public static void Initialize(IAchievementCallback callback)
        {
            // A later call replaces the earlier callback, so results go only to the most recent
            // one.
            mCallback = callback;
        }

        /// <summary>
        /// 実績確認画面表示
        /// </summary>
        public static void ShowAchievementsUI()
        {
            Social.ShowAchievementsUI();
        }

        /// <summary>
        /// 実績解除
        /// </summary>
        /// <param name="id"></param>
        public static void ReleaseAchievement(string id)
        {
            // Reports 100, the top of Social's 0–100 progress scale, so the achievement is marked
            // complete.
            Social.ReportProgress(id, 100, (bool success) =>
            {
                if (mCallback != null) mCallback.OnReleaseAchievement(success);
            });
        }

        /// <summary>
        /// 実績進行
        /// </summary>
        /// <param name="id"></param>
        /// <param name="value"></param>
        public static void ProceedAchievement(string id, float value)
        {
            // Value is passed through unchanged on the same 0–100 scale. For example, 50 reports
            // half progress.
            Social.ReportProgress(id, value, (bool success) =>
            {
                if (mCallback != null) mCallback.OnProceedAchievement(success);
            });
        }

        /// <summary>
        /// 実績リセット
        /// </summary>
        /// <param name="callback"></param>
        public static void ResetAchievements(Action<bool> callback)
        {
        }

        /// <summary>
        /// 実績状況取得
        /// </summary>
        public static void LoadAchievements()
        {
            // Returns without loading, since the loaded list could only be delivered through the
            // callback.
            if (mCallback == null) return;

            // 実績状態を取得に変更
            Social.LoadAchievements(mCallback.OnLoadAchievements);
         }

        /// <summary>
        /// 実績説明文一覧取得
        /// </summary>
        public static void LoadAchievementDescriptions()
        {
            if (mCallback == null) return;

            // The callback's method is passed directly as the completion handler.
            Social.LoadAchievementDescriptions(mCallback.OnLoadAchievementDescriptions);
        }
    }
}
