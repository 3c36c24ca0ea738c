/*
 * Title step that checks AssetManager.IsResourceDataBaseError and finishes at once only when no
 * database error is flagged. Otherwise it stays unfinished and uncancelled, and nothing in this
 * class sets IsFinished later, so a runner polling it keeps waiting.
 */
using UnityEngine;

namespace Wizard.Title
{
    /// <summary>
    /// リソースデータベース整備
    /// </summary>
    public class ResourceDBBreakCheck : ITitleProc
    {
        //============================================================
        // メンバ
        //============================================================
        // リソースダウンロード制御
        private ResourceDownloader _resourceDownloader = null;

        //============================================================
        // プロパティ
        //============================================================
        public bool IsFinished { get; private set; }

        public bool IsCanceled { get { return false; } }

        //============================================================
        // メソッド
        //============================================================
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ResourceDBBreakCheck()
        {
            ;
        }

        /// <summary>
        /// 実行
        /// </summary>
        public void Start()
        {
            Debug.LogWarning("ResourceDBBreakCheck.Start");
            // The error flag is read once in Start and not polled again.
            if(!Cute.Toolbox.AssetManager.IsResourceDataBaseError)
            {
                IsFinished = true;
            }
        }
    }//く class ResourceDBBreakCheck:ITitleProc
}//く namespace Wizard.Title
