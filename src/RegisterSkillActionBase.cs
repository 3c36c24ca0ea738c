/*
 * Shared base for actions a skill performed on cards: it turns the cards into indices, decides the
 * side from the skill's owner card, and adds that owner's index to the send data.
 */
using System.Collections.Generic;

/// <summary>What a skill did to some cards: the cards by index and the card whose skill it was.</summary>
public abstract class RegisterSkillActionBase : RegisterActionBase
{
    public const string KEY_SKILL_OWNER_INDEX = "skillOwnerIdx";

    public SkillBase Skill { get; private set; }

    protected RegisterSkillActionBase(IEnumerable<BattleCardBase> cards, SkillBase skill)
    {
        Skill = skill;
        IndexList = ToIndexList(cards);
        // A null anywhere along skill, SkillPrm or ownerCard leaves owner null, and such an action
        // counts as the player's own.
        BattleCardBase owner = skill != null && skill.SkillPrm != null ? skill.SkillPrm.ownerCard : null;
        IsSelf = owner == null || owner.IsPlayer;
    }

    public override Dictionary<string, object> MakeSendData()
    {
        Dictionary<string, object> result = base.MakeSendData();
        // Without an owner card the skillOwnerIdx key is left out rather than sent empty.
        if (Skill != null && Skill.SkillPrm != null && Skill.SkillPrm.ownerCard != null)
        {
            result[KEY_SKILL_OWNER_INDEX] = Skill.SkillPrm.ownerCard.Index;
        }
        return result;
    }

    public override bool IsUseLotCard(RegisterLotCardBase lot)
    {
        // True when any stored index is one the lot accepts; a null lot gives false.
        return lot != null && IndexList.Exists(lot.IsLotIndex);
    }
}
