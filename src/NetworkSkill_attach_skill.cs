using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The attach skill of a network battle: when it gives a skill to cards it chose in the
/// opponent's hand, those cards were opened to this side, so the log shows them.
/// (The token draws attached with values fixed from chosen cards are made by the base; the
/// skills here do not fix a token's values from chosen cards.)
/// </summary>
public class NetworkSkill_attach_skill : Skill_attach_skill
{
    public NetworkSkill_attach_skill(SkillParameter skillPrm, string option) : base(skillPrm, option)
    {
        // The log is written when the skill starts, before the attach takes effect.
        this.OnSkillStart += (skill, targetCards, checkerOption) =>
        {
            // 通常のスキルかつ、対象が相手プレイヤーの手札、かつ、対象カードが選択カードの場合　→　相手の手札の公開ログを行う
            if (IsBattleLog && IsTargetInOpponentHand(targetCards) && IsTargetSelectedCard)
            {
                LoggingOpponentPrivateCard(targetCards);
            }
        };
    }

    /// <summary>Whether every target is a card in the hand of the owner's opponent.</summary>
    private bool IsTargetInOpponentHand(List<BattleCardBase> targetCards)
    {
        if (targetCards == null || targetCards.Count == 0)
        {
            return false;
        }
        BattlePlayerBase opponent = SkillPrm.opponentBattlePlayer;
        return opponent != null && targetCards.All(card => opponent.HandCardList.Contains(card));
    }

    /// <summary>Whether the targets are the cards chosen by the player.</summary>
    private bool IsTargetSelectedCard
    {
        get { return IsUserSelectType; }
    }

    /// <summary>The opened cards of the opponent's hand go in the battle log.</summary>
    private void LoggingOpponentPrivateCard(List<BattleCardBase> targetCards)
    {
        Wizard.Battle.UI.BattleLogManager logManager = Wizard.Battle.UI.BattleLogManager.GetInstance();
        if (logManager != null)
        {
            logManager.AddLogOpenCard(targetCards, this);
        }
    }
}
