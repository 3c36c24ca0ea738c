/*
 * Runs do_matching for free battles. After the base preparation, a FreeBattleDoMatchingTask
 * carries the selected deck, need_init and the log value to the server. The reply is applied
 * before the caller's callback runs, and battle end uses a FreeBattleFinishTask.
 */
using Cute;
using Wizard;
using System;

/// <summary>
/// フリーバトル用マッチング
/// DoMatching→ConnectAPI→DoMatchingResultActionでフリーバトル用の処理を行います
/// </summary>
public class Matching_Free : Matching
{
    public const int PRE_ROTATION_PERIOD_ERROR = 3010;

    /// <summary>
    /// do_matching行う
    /// </summary>
    /// <param name="onFinished">成功時に処理するコールバック</param>
    /// <param name="need_init">マッチング成功後にinitbattleを行うか</param>
    /// <param name="log">ログ用パラメータ</param>
    public override void DoMatching(Action onFinished, int need_init, DO_MATCHING_LOG log)
    {
        base.DoMatching(onFinished, need_init, log);
        
        FreeBattleDoMatchingTask task = new FreeBattleDoMatchingTask();
        task.SetParameter(selectDeckID, need_init , (int)log);

        ConnectAPI(task, (error) => 
            {
                DoMatchingResultSetting();
                onFinished.Call();
            });
    }

    /// <summary>
    /// サーバーからエラーを受信した時
    /// </summary>
    /// <param name="code"></param>
    protected override void OnFailed(int code)
    {
        // Tests the last stored result code rather than the code argument, so a 3010 reply skips
        // base failure handling whatever code is passed in.
        if (GetLastResultCode() == PRE_ROTATION_PERIOD_ERROR)
        {
            return;
        }

        base.OnFailed(code);
    }

    /// <summary>
    /// 戦闘終了時のTaskを取得
    /// </summary>
    /// <returns></returns>
    public override FinishTaskBase GetBattleFinishTask()
    {
        return new FreeBattleFinishTask();
    }
}
