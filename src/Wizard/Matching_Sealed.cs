/*
 * Runs matchmaking for the sealed battle mode through the shared Matching base class, overriding
 * its hooks so that each step uses a sealed-specific variant. The matching request, the battle
 * finish task, the timeout retry texts, the return-dialog text and the scene opened on going back
 * to deck selection all come from the sealed variants.
 */
using System;
using Cute;

namespace Wizard
{
    /// <summary>
    /// マッチング処理 シールド戦用
    /// </summary>
    public class Matching_Sealed : Matching
    {
        public Matching_Sealed()
        {
            errorDialogReturnText = Data.SystemText.Get("Sealed_BattleResult_0001");
        }

        public override void DoMatching(Action onFinished, int need_init, DO_MATCHING_LOG log)
        {
            // The base call runs first, then the sealed task is built from selectDeckID and the
            // log enum cast to its int value.
            base.DoMatching(onFinished, need_init, log);
            var task = new SealedBattleDoMatchingTask(selectDeckID, need_init, (int)log);
            ConnectAPI(task, resultCode =>
            {
                // Result settings are applied before onFinished, so the caller continues with them
                // already in place.
                DoMatchingResultSetting();
                onFinished.Call();
            });
        }

        protected override void TimeOutMessageToRetry()
        {
            var sys = Data.SystemText;
            ErrorDialogWithRetry(sys.Get("Battle_0461"), sys.Get("Battle_0412"));
        }

        public override FinishTaskBase GetBattleFinishTask()
        {
            return new SealedBattleFinishTask();
        }

        protected override void GotoDeckSelectScene()
        {
            var uiMgr = UIManager.GetInstance();

            // The matching and battle loading overlays close only after the switch to the Sealed
            // scene has finished.
            var param = new UIManager.ChangeViewSceneParam()
            {
                OnFinishChangeView = () =>
                {
                    uiMgr.CloseInSceneLoadingMatching();
                    uiMgr.CloseInSceneLoadingBattle();
                }
            };

            uiMgr.ChangeViewScene(UIManager.ViewScene.Sealed, param);
        }
    }
}
