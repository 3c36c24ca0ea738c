/*
 * Loads a battle effect and its sound, then runs whatever Vfx the caller builds from the loaded
 * EffectBattle. The sequence holds a load step followed by a WaitCallbackVfx. When loading
 * finishes, the callback builds the caller's Vfx, releases the wait and appends that Vfx to this
 * sequence.
 */
using System;
using Cute;
using UnityEngine;
using Wizard.Battle.Resource;


namespace Wizard.Battle.View.Vfx
{
    /// <summary>
    /// エフェクト＆サウンド再生Vfx
    /// </summary>
    public class BattleEffectPlaybackVfx : SequentialVfxPlayer
    {
        /// <summary>
        /// エフェクト＆サウンド再生のコンストラクタ
        /// </summary>
        /// <param name="effectPath">effectバンドルまでのパス</param>
        /// <param name="engineType">エフェクトエンジンタイプ</param>
        /// <param name="sePath">seバンドルまでのパス</param>
        /// <param name="loadEndCallback">ロード終了した後の処理</param>
        public BattleEffectPlaybackVfx(string effectPath, EffectMgr.EngineType engineType, string sePath,  Func<EffectBattle, VfxBase> loadEndCallback)
        {
            WaitCallbackVfx waitCallbackVfx = new WaitCallbackVfx();

            VfxBase loadVfx = BattleManagerBase.GetIns().BattleResourceMgr.LoadAndCreateEffectBattleInstance(effectPath,engineType,sePath,
                (eb)=>
                {
                    // Callback() is called before Register, so the wait is released first; the
                    // built Vfx goes to the end of this sequence.
                    VfxBase vfx = loadEndCallback.Call(eb);
                    waitCallbackVfx.Callback();
                    Register(vfx);
                }
            );
 
            Register(loadVfx);   
            Register(waitCallbackVfx);
        }
    }
}
