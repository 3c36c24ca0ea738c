/*
 * Ends battle loading. Play switches the HUD to the battle scene, logs a trace entry and asks
 * UIManager to ready the view. The step stays unfinished until UIManager's callback activates the
 * battle container and sets IsEnd, so later steps wait for the view.
 */
namespace Wizard.Battle.View.Vfx
{
    /// <summary>
    /// バトルのロード終了演出を行うVfxです。
    /// </summary>
    public class BattleLoadingEndVfx : VfxBase
    {
        readonly BattleManagerBase _battleMgr;

        public BattleLoadingEndVfx( BattleManagerBase battleMgr )
        {
            _battleMgr = battleMgr;
        }

        /// <summary>
        /// 演出を開始します。
        /// </summary>
        public override void Play()
        {
            base.Play();

            VideoHostingUtil.SetHUDScene( VideoHostingUtil.HUDScene.Battle );

            LocalLog.AccumulateLastTraceLog("BattleLoadingEndVfx CreatFadeOpen");
            UIManager.GetInstance().OnReadyViewScene(true, () =>
            {
                _battleMgr.BtlContainer.SetActive(true);

                IsEnd = true;
            });
        }
    }
}
