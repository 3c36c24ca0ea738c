/*
 * Runs do_matching for rank battles in the same sequence as the other modes: base preparation,
 * then a RankBattleDoMatchingTask with the selected deck, need_init and the log value. Once the
 * API replies, the result is set and the caller's callback runs, and battle end uses a
 * RankBattleFinishTask.
 */
using Cute;
using Wizard;
using System;

/// <summary>
/// ランクマッチ用マッチング
/// DoMatching→ConnectAPI→DoMatchingResultActionでランクマッチ用の処理を行います
/// </summary>
public class Matching_RankMatch : Matching
{

    /// <summary>
    /// do_matching行う
    /// </summary>
    /// <param name="onFinished">成功時に処理するコールバック</param>
    /// <param name="need_init">マッチング成功後にinitbattleを行うか</param>
    /// <param name="log">ログ用パラメータ</param>
    public override void DoMatching(Action onFinished, int need_init, DO_MATCHING_LOG log)
    {
        base.DoMatching(onFinished, need_init, log);

        RankBattleDoMatchingTask task = new RankBattleDoMatchingTask();
        task.SetParameter(selectDeckID, need_init, (int)log);

        ConnectAPI(task, (error) =>
            {
                DoMatchingResultSetting();
                onFinished.Call();
            });
    }

    /// <summary>
    /// 戦闘終了時のTaskを取得
    /// </summary>
    /// <returns></returns>
    public override FinishTaskBase GetBattleFinishTask()
    {
        return new RankBattleFinishTask();
    }
}
