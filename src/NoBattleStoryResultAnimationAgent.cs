/*
 * Runs the result step for a story chapter without a battle. It shows the reward dialog chain,
 * adding the chapter reward when the selected chapter lists any, and waits each frame until the
 * dialogs are closed. If the story-finish data holds an enabled lottery, it then loads the lottery
 * image and waits until the lottery dialog closes.
 */
using Wizard.UI;
using Wizard.Lottery;
using System.Collections;
using UnityEngine;
using Wizard;

/// <summary>
/// バトルを行わないストーリー専用のリザルトアニメーションを行うクラス
/// ストーリー向き
/// </summary>
public class NoBattleStoryResultAnimationAgent : ResultAnimationAgent
{
    public override IEnumerator RunUI(BattleResultUIController battleResultControl,　 INextSceneSelector nextSceneSelector, bool isWin, bool hasSkippedStorySpecialBattleResult = false)
    {
        // チャプター報酬が存在する場合は報酬受け取りのダイアログ表示
        if (ShowRewardDialog(battleResultControl, AreaSelectUI.GetSelectChapterData().Reward.Length != 0, false))
        {
            while (battleResultControl.IsRewardWait)
            {
                yield return null;
            }
        }
        
        LotteryApplyData lotteryData = Data.StoryFinish.data.AchievedInfo._lotteryData;
        if (lotteryData.IsEnable)
        {
            yield return LoadLotteryImage(lotteryData);
            yield return CreateLotteryDialog(lotteryData);
        }
    }
}
