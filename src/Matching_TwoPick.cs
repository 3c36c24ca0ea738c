/*
 * Runs do_matching for two-pick battles. After base preparation, a TwoPickDoMatchingTask sends the
 * selected deck, need_init and the log value, and the reply is applied before the caller's
 * callback runs. A timeout offers a retry dialog, and battle end uses a TwoPickFinishBattleTask.
 * Backing out loads the two-pick scene and closes both loading overlays once the view change
 * finishes.
 */
using System;
using Cute;
using Wizard;
using Wizard.Scripts.Network.Task.Arena.TwoPick;

/// <summary>
/// 2Pick用マッチング
/// DoMatching→ConnectAPI→DoMatchingResultActionで2Pick用の処理を行います
/// </summary>
public class Matching_TwoPick : Matching
{
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public Matching_TwoPick()
    {
        errorDialogReturnText = SystemText.Get("Battle_0429");
    }
    
    /// <summary>
    /// do_matching行う
    /// </summary>
    /// <param name="onFinished">成功時に処理するコールバック</param>
    /// <param name="need_init">マッチング成功後にinitbattleを行うか</param>
    /// <param name="log">ログ用パラメータ</param>
    public override void DoMatching(Action onFinished, int need_init, DO_MATCHING_LOG log)
    {
        base.DoMatching(onFinished, need_init, log);

        TwoPickDoMatchingTask task = new TwoPickDoMatchingTask();
        task.SetParameter(selectDeckID, need_init , (int)log);
        
        ConnectAPI(task, (error) => 
            {
                DoMatchingResultSetting();
                onFinished.Call();
            });
    }

    /// <summary>
    /// TimeOut時の表示
    /// </summary>
    protected override void TimeOutMessageToRetry()
    {
        // Same retry dialog as colosseum, but no arena rank-matching flag is cleared here.
        ErrorDialogWithRetry(SystemText.Get("Battle_0461"),
            SystemText.Get("Battle_0412"));
    }

    /// <summary>
    /// 戦闘終了時のTaskを取得
    /// </summary>
    /// <returns></returns>
    public override FinishTaskBase GetBattleFinishTask()
    {
        return new TwoPickFinishBattleTask();
    }

    /// <summary>
    /// 2Pick画面へ戻る
    /// </summary>
    protected override void GotoDeckSelectScene()
    {
        UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
        // The overlays are closed only after the view change has completed.
        param.OnFinishChangeView = () => {
            UIManager.GetInstance().CloseInSceneLoadingMatching();
            UIManager.GetInstance().CloseInSceneLoadingBattle();
        };

        UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.TwoPick, param);
    }
}
