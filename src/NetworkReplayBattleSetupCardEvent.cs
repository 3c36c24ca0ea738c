/*
 * Sets up card events for a replay by giving each card only its pre- and post-evolution skill
 * events, and by returning false from every check and unapproved-card query this class overrides.
 */
using UnityEngine;

/// <summary>
/// リプレイ
/// </summary>
public class NetworkReplayBattleSetupCardEvent : NetworkBattleSetupCardEvent
{
    public NetworkReplayBattleSetupCardEvent(BattleManagerBase manager, RegisterActionManager registerCardList, NetworkBattleData data ) : base( manager, registerCardList, data ) {}

    /// <summary>
    /// Does not call the base version, so only the evolution-related skill events are set up for
    /// the card.
    /// </summary>
    public override void SetupCardSkillEvent(BattleCardBase card)
    {
        SetupPreAndPostEvolutionSkillEvents(card);
    }

    #region プロパティ

    /// <summary>
    /// スキル送信リストに追加するか
    /// </summary>
    protected override bool IsSendUnapprovedList(SkillBase skill)
    {
        // IsSendUnapprovedListに任せるとデータ破損が起こる
        return false;
    }
    #endregion

    #region チェック系

    /// <summary>
    /// 無効になるスキルをチェックするか
    /// </summary>
    protected override bool IsCheckValidateCard()
    {
        // リプレイでチェックされるとデータが壊れるので必要ない
        return false;
    }


    /// <summary>
    /// コストが足りているカードかどうか
    /// </summary>
    protected override bool IsCheckSkillConditionCard(BattleCardBase card)
    {
        // コストが足りているカードかどうか
        return false;
    }

    /// <summary>
    /// カードが未承認になるかどうか
    /// </summary>
    public override bool IsSettingUnapprovedCard( SkillBase skill )
    {
        // Unlike the watch variant, which returns true here, no skill makes a replayed card
        // unapproved.
        return false;
    }

    /// <summary>
    /// カードを未承認にしない時の処理
    /// </summary>
    protected override bool IsSetNotCheckSelectSkillCard()
    {
        return false;
    }
    #endregion
}
