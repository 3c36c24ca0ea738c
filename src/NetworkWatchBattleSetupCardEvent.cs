
/// <summary>
/// 観戦
/// </summary>
public class NetworkWatchBattleSetupCardEvent : NetworkBattleSetupCardEvent
{
    public NetworkWatchBattleSetupCardEvent(BattleManagerBase manager, RegisterActionManager registerCardList, NetworkBattleData data) : base(manager, registerCardList, data) { }

    /// <summary>
    /// スキルの設定を行う. A watcher decides nothing: the choices and lots of both players come in
    /// the actions received, as the opponent's do in a battle, so a skill is only set up as one that
    /// waits for them (nothing is sent from here; see IsSendUnapprovedList).
    /// </summary>
    protected override void SkillEventSetting(BattleCardBase card, SkillBase skill)
    {
        // Skill_none has nothing to set up.
        if (skill is Skill_none)
        {
            return;
        }
        base.SkillEventSetting(card, skill);
    }

    #region プロパティ

    /// <summary>
    /// スキル送信リストに追加するか
    /// </summary>
    protected override bool IsSendUnapprovedList(SkillBase skill)
    {
        // IsSendUnapprovedListに任せるとデータ破損が起こる
        // SetupCardEventの中に実行タイミングが含まれているスキルが実行された際に同じスキルが送信されるので送らない
        // 実行タイミングを観戦には渡していない。
        return false;
    }
    #endregion

    #region チェック系

    /// <summary>
    /// 無効になるスキルをチェックするか
    /// </summary>
    protected override bool IsCheckValidateCard()
    {
        // SetupCardEventの中に実行タイミングが含まれているスキルが実行された際にjunbiErrorが出るのでしない
        // 実行タイミングを観戦には渡していない。 
        return false;

    }

    /// <summary>
    /// コストが足りているカードかどうか
    /// </summary>
    protected override bool IsCheckSkillConditionCard(BattleCardBase card)
    {
        // コストが足りているカードかどうか
        return true;
    }

    protected override bool CheckSkillCondition(SkillBase skill)
    {
        // The players' screens judged the conditions; what they did arrives as actions.
        return true;
    }

    /// <summary>
    /// カードが未承認になるかどうか
    /// </summary>
    public override bool IsSettingUnapprovedCard(SkillBase skill)
    {
        // Always true when spectating, so SkillEventSetting always goes on past this check.
        return true;
    }

    /// <summary>
    /// カードを未承認にしない時の処理
    /// </summary>
    protected override bool IsSetNotCheckSelectSkillCard()
    {
        // カードを未承認にしない時の処理
        return true;
    }
    #endregion
}
