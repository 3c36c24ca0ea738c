/*
 * Base type for the guild screen's category pages. Each page opens, prepares to close and closes
 * through three abstract steps, and receives the shared GuildManager through SetGuildManager.
 */
using UnityEngine;

namespace Wizard
{
    /// <summary>
    /// ギルド画面カテゴリ基底クラス
    /// </summary>
    public abstract class GuildCategoryBase : UIBase
    {
        protected GuildManager _guildManager;
        
        // 各カテゴリ画面へ遷移するときの処理(遷移完了時にコールバックを呼ぶこと)
        public abstract void OpenCategory(System.Action onOpenFinCallBack);

        // カテゴリ画面から離れる前の処理(フェードインなどの処理)
        public abstract void ReadyCloseCategory();

        // カテゴリ画面から離れる時の処理
        public abstract void CloseCategory();
        
        /// <summary>
        /// Must be called before OpenCategory, since the subclasses read _guildManager there.
        /// </summary>
        public void SetGuildManager(GuildManager guildManager)
        {
            _guildManager = guildManager;
        }
    }
}
