using UnityEngine;

/// <summary>
/// 観戦
/// </summary>
public class NetworkWatchBattleSetupCardEvent : NetworkBattleSetupCardEvent
{
    public NetworkWatchBattleSetupCardEvent(BattleManagerBase manager, RegisterActionManager registerCardList, NetworkBattleData data) : base(manager, registerCardList, data) { }

    /// <summary>
    /// スキルの設定を行う
    /// </summary>
    protected override void SkillEventSetting(BattleCardBase card, SkillBase skill)
    {
        // Skill_none has nothing to set up, so it gets none of the unapproved settings below.
        if (skill is Skill_none)
        {
            return;
        }

        NetworkExecutionInfoCreator create = skill._executionInfoCreator as NetworkExecutionInfoCreator;
        var isValidateCard = RegisterValidate.IsValidateCard(skill);
        var receiveData = networkBattleData.GetReceiveData();

        if (!GameMgr.GetIns().IsAdmin)
        {
            SettingConditionValidateCard(skill, card, create);
        }

        // カードが操作できるか
        if (IsSettingUnapprovedCard(skill))
        {
            // Skills that must not be made unapproved leave before any filter or validity setting.
            if (IsNotSettingUnapproved(skill))
            {
                return; // 未承認設定しないなら処理終了
            }

            // Filter cards return at the end of this block, so the lot, replace-option,
            // burial-rite and selector settings below never reach them.
            if (RegisterFilter.IsFilterCard(skill))   // フィルター効果に実行中のライフは含まれているか
            {
                // Hand-all-select is set only for the opponent's cards, and only when not an
                // admin.
                if (!card.IsPlayer && RegisterFilter.IsHandAllSelect(skill) && !GameMgr.GetIns().IsAdmin)
                {
                    create.SetHandAllSelect();
                }
                // フィルターに加わった時に選択スキルの場合は選択カードに設定
                if (RegisterFilter.IsFilterCardUnapproved(skill))
                {
                    create.SetUnapproved();
                }
                return;
            }
            // リプレイじゃなかったら実行
            else if (!GameMgr.GetIns().IsAdmin || (GameMgr.GetIns().IsAdminWatch && skill.ApplyingTargetFilter is SkillTargetDeckSelfFilter))
            {
                // Skills targeting cards discarded this turn are not made unapproved, even when
                // the card is valid.
                if ( isValidateCard && !( skill.ApplyingTargetFilter is SkillTargetDiscardThisTurnCardListFilter ) )
                {
                    // 埋葬の儀でない場合
                    if( !NetworkBattleGenericTool.IsBurialRite( skill, false ) )
                    {
                        // 開かれたカードを見る、相手カードを見るスキルなら未承認設定しない
                        if( !( RegisterValidate.IsOpenMyHandSkill( skill ) || RegisterValidate.IsSendOpenMyCardsSkill( skill ) ) )
                        {
                            create.SetUnapproved();
                        }
                    }
                    else
                    {
                        // 対戦相手のカードならチェックしない
                        if( !card.IsPlayer )
                        {
                            create.SetNotCheckBuriaRiteCondition();
                        }
                    }
                    
                }
            }

            // リプレイじゃなかったら
            if (!GameMgr.GetIns().IsAdmin)
            {
                // 対戦相手のリモートプレイヤーのスキルが未実行になるかどうかを設定する
                if ( !card.IsPlayer && receiveData != null )
                {
                    _networkBattleSetupValidateEvent.OpponentPlayerIncludedValidateSkillToNotPlay(skill);
                }
            }
            SettingUnapprovedRegisterLotEvent(skill, create);
            // The last argument is true only when the skill does not use a private count.
            SettingReplaceSkillOption(skill, card, create, !RegisterSkillConditionCheck.DoesSkillUsePrivateCount( skill, true, false ) );
            // 通信してないカードなら埋葬の儀のチェック
            if (!card.IsPlayer && !GameMgr.GetIns().IsAdmin)
            {
                // Burial-rite and selector checks run only for the opponent's cards, and only when
                // not an admin.
                SettingBurialRiteSkillPlayOrNotPlay( skill, create );
                // 相手がセレクター効果を実行するかのチェック
                CheckApplySelectFilter( skill, create );
            }
        }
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
        // The player's own skills always pass true; the opponent's pass IsAdmin instead.
        if( skill.SkillPrm.ownerCard.IsPlayer )
        {
            return RegisterSkillConditionCheck.IsSkillConditionCheck( skill, true, false );
        }
        return RegisterSkillConditionCheck.IsSkillConditionCheck( skill, GameMgr.GetIns().IsAdmin, false );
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
