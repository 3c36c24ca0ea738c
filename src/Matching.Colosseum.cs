/*
 * Runs do_matching for colosseum battles on top of the shared Matching flow. DoMatching lets the
 * base class prepare, then sends a ColosseumDoMatchingTask built from the selected deck. When the
 * reply arrives it applies the result and then invokes the caller's callback. On a timeout it
 * offers a retry dialog and clears the colosseum rank-matching flag, and it skips base handling
 * for server error code 3. Backing out loads the Colosseum scene and closes both loading overlays
 * once the view change finishes.
 */
using System;
using UnityEngine;

using Cute;
using Wizard;

/// <summary>
/// コロシアム用マッチング
/// DoMatching→ConnectAPI→DoMatchingResultActionでコロシアム用の処理を行います
/// </summary>
public class Matching_Colosseum : Matching
{
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public Matching_Colosseum()
    {
        errorDialogReturnText = SystemText.Get("Battle_0489");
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

        ColosseumDoMatchingTask task = new ColosseumDoMatchingTask();
        task.SetParameter(selectDeckID, need_init, (int)log);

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
        ErrorDialogWithRetry(SystemText.Get("Battle_0461"),
            SystemText.Get("Battle_0412"));

        // The flag is cleared together with showing the retry dialog, so after a timeout the
        // colosseum data no longer reports rank matching.
        Wizard.Data.ArenaData.ColosseumData.IsRankMatching = false;
    }

    /// <summary>
    /// 戦闘終了時のTaskを取得
    /// </summary>
    /// <returns></returns>
    public override FinishTaskBase GetBattleFinishTask()
    {
        return new ColosseumBattleFinishTask();
    }

    /// <summary>
    /// サーバーからエラーを受信した時
    /// </summary>
    /// <param name="code"></param>
    protected override void OnFailed(int code)
    {
        // Code 3 returns before the base handler is reached, so it gets none of the base class's
        // failure handling.
        if (code == 3)
            return;

        base.OnFailed(code);
    }

    /// <summary>
    /// コロシアム画面へ戻る
    /// </summary>
    protected override void GotoDeckSelectScene()
    {
        UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
        param.OnFinishChangeView = () => {
            UIManager.GetInstance().CloseInSceneLoadingMatching();
            UIManager.GetInstance().CloseInSceneLoadingBattle();
        };

        UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Colosseum, param);
    }
}
