/*
 * Runs only the reward step for a story without result animation: the chapter reward is added when
 * the selected chapter lists any, skipped special-battle rewards are passed through, and the
 * coroutine polls each frame until the dialogs close.
 */
using System.Collections;
using UnityEngine;
using Wizard;

/// <summary>
/// リザルト演出を行わないストーリー専用のリザルトアニメーションを行うクラス
/// ストーリー向け
/// </summary>
public class NoResultStoryResultAnimationAgent : ResultAnimationAgent
{
    public override IEnumerator RunUI(BattleResultUIController battleResultControl, INextSceneSelector nextSceneSelector, bool isWin, bool hasSkippedStorySpecialBattleResult = false)
    {
        // チャプター報酬が存在する場合は報酬受け取りのダイアログ表示
        if (ShowRewardDialog(battleResultControl, AreaSelectUI.GetSelectChapterData().Reward.Length != 0, hasSkippedStorySpecialBattleResult))
        {
            while (battleResultControl.IsRewardWait)
            {
                yield return null;
            }
        }
    }
}
