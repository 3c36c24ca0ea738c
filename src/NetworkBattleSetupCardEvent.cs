using System.Collections.Generic;
using System.Linq;
using Wizard.Battle.View.Vfx;

/// <summary>
/// Hooks a card of a realtime battle to the sending: what this side's cards do is registered
/// for the next send, and a skill of this side whose targets are chosen here is listed as
/// waiting for the opponent's screen (unapproved). The watch and replay kinds check less, the AI
/// battle's nothing.
/// </summary>
public class NetworkBattleSetupCardEvent
{
    protected readonly BattleManagerBase _battleMgr;
    protected RegisterActionManager _registerActionManager;
    protected NetworkBattleData networkBattleData;
    protected List<RegisterUnapproved> _registerUnapprovedList = new List<RegisterUnapproved>();

    public NetworkBattleSetupCardEvent(BattleManagerBase manager, RegisterActionManager registerCardList, NetworkBattleData data)
    {
        _battleMgr = manager;
        _registerActionManager = registerCardList;
        networkBattleData = data;
    }

    /// <summary>The exchange's state changed (a rebuilt battle goes live): the events read the new one.</summary>
    public void OverwriteNetworkBattleData(NetworkBattleData data)
    {
        networkBattleData = data;
    }

    /// <summary>Registers an action of a card for the next send.</summary>
    public void AddRegisterActionManager(RegisterActionBase action)
    {
        if (_registerActionManager != null)
        {
            _registerActionManager.Add(action);
        }
    }

    /// <summary>The card's events: its plays are registered for sending, its skills are set up.</summary>
    public virtual void SetupCardEvent(BattleManagerBase mgr, RegisterActionManager actionManager, BattleCardBase card, List<RegisterUnapproved> registerUnapprovedList)
    {
        _registerActionManager = actionManager;
        if (registerUnapprovedList != null)
        {
            _registerUnapprovedList = registerUnapprovedList;
        }
        SetupCardSkillEvent(card);
    }

    /// <summary>Each skill of the card, before and after evolving.</summary>
    public virtual void SetupCardSkillEvent(BattleCardBase card)
    {
        foreach (SkillBase skill in CardSkills(card.NormalSkills))
        {
            SkillEventSetting(card, skill);
        }
        SetupPreAndPostEvolutionSkillEvents(card);
    }

    /// <summary>The skills of the evolved card are set up as those before evolving are.</summary>
    protected void SetupPreAndPostEvolutionSkillEvents(BattleCardBase card)
    {
        foreach (SkillBase skill in CardSkills(card.EvolutionSkills))
        {
            SkillEventSetting(card, skill);
        }
    }

    private static IEnumerable<SkillBase> CardSkills(IEnumerable<SkillBase> skills)
    {
        return skills == null ? Enumerable.Empty<SkillBase>() : skills.Where(s => s != null).ToList();
    }

    /// <summary>
    /// One skill: a skill whose condition fails here is left alone; one that must wait for the
    /// other screen is listed as unapproved when it runs.
    /// </summary>
    protected virtual void SkillEventSetting(BattleCardBase card, SkillBase skill)
    {
        if (IsCheckSkillConditionCard(card) && !CheckSkillCondition(skill))
        {
            return;
        }
        if (!IsSettingUnapprovedCard(skill))
        {
            if (IsSetNotCheckSelectSkillCard())
            {
                skill.SelectCompleteFlag = true;
            }
            return;
        }
        skill.OnSkillStart += (localSkill, targets, option) =>
        {
            if (IsSendUnapprovedList(localSkill) && (!IsCheckValidateCard() || targets.Count > 0))
            {
                _registerUnapprovedList.Add(new RegisterUnapproved(localSkill));
            }
        };
    }

    /// <summary>Whether a running skill is listed for the opponent to wait on: one of this side that chose here.</summary>
    protected virtual bool IsSendUnapprovedList(SkillBase skill)
    {
        return skill.SkillPrm.ownerCard.IsPlayer && skill.IsUserSelectType;
    }

    /// <summary>Whether a skill that found no target is left out of the list.</summary>
    protected virtual bool IsCheckValidateCard()
    {
        return true;
    }

    /// <summary>Whether a card's skill conditions are checked before its events are set up.</summary>
    protected virtual bool IsCheckSkillConditionCard(BattleCardBase card)
    {
        return false;
    }

    protected virtual bool CheckSkillCondition(SkillBase skill)
    {
        return true;
    }

    /// <summary>Whether a skill waits for the other screen: one with targets chosen or drawn by lot.</summary>
    public virtual bool IsSettingUnapprovedCard(SkillBase skill)
    {
        return skill.IsSelectType || skill.IsChoiceType;
    }

    /// <summary>Whether a skill that does not wait is marked as chosen already.</summary>
    protected virtual bool IsSetNotCheckSelectSkillCard()
    {
        return false;
    }
}
