/*
 * Runs SetUp.InitGameSetting, then waits on a coroutine until master loading, effect pre-loading
 * and asset bundle loading all report done. The step finishes only when those three flags hold
 * together. It never reports cancellation.
 */
using System.Collections;
using UnityEngine;

namespace Wizard.Title
{
    using static Wizard.ToolboxGame;
    /// <summary>
    /// ゲーム設定初期化
    /// </summary>
    public class GameSettingsInitializer : ITitleProc
    {
        private MonoBehaviour m_coroutineObj;

        public bool IsFinished { get; private set; }

        public bool IsCanceled { get { return false; } }

        //============================================================
        // メソッド
        //============================================================
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="coroutineObj">コルーチン</param>
        public GameSettingsInitializer(MonoBehaviour coroutineObj)
        {
            m_coroutineObj = coroutineObj;
        }

        /// <summary>
        /// 実行
        /// </summary>
        public void Start()
        {
            m_coroutineObj.StartCoroutine(Refresh());
        }

        /// <summary>
        /// フレーム分割した準備処理
        /// </summary>
        /// <returns>制御を返す</returns>
        private IEnumerator Refresh()
        {
            SetUp.InitGameSetting();
            // マスター情報の取得が終わるまで待機
            while (!(Global.IS_LOAD_ALLDONE && GameMgr.GetIns().GetEffectMgr().IsPreInEffectReady && UIManager.GetInstance().getAssetBundleEnd()))
            {
                // Checked once per frame with no timeout. If any of the three conditions stays
                // false, IsFinished stays false.
                yield return null;
            }
            IsFinished = true;
        }
    }
}
