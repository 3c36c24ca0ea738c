/// <summary>
/// That one skill has done something to one card, kept on the card while it lasts
/// (BattleCardBase.BuffInfoList): the card keeps with it the change to attack, life and cost
/// (BattleCardBase.AddBuff), and the buff panel shows where it came from.
/// </summary>
public class BuffInfo
{
	public SkillBase SkillFrom { get; private set; }

	/// <summary>
	/// The side of the card the skill came from.
	/// </summary>
	public bool IsPlayer { get; private set; }

	/// <summary>
	/// Whether the skill came from the evolved side of its card.
	/// </summary>
	public bool IsEvolutionSkill { get; private set; }

	/// <summary>
	/// Card id of the card the skill came from.
	/// </summary>
	public int BaseCardIDFrom { get; private set; }

	/// <summary>
	/// Tells apart the buffs of one card that came through different ways; empty for most.
	/// </summary>
	public string DivergenceId { get; set; }

	/// <summary>
	/// Set when the skill was taken from another card: that card's base card id, -1 otherwise.
	/// </summary>
	public int PreviousOwnerId { get; set; }
	public bool IsRobbed { get; set; }
	public bool IsRobbedEvolutionSkill { get; set; }
	public bool IsGetonSkill { get; set; }
	public bool IsSaveBurialRiteSkill { get; set; }
	public bool IsReserveTokenDrawSkill { get; set; }

	public BuffInfo(SkillBase skillFrom)
	{
		SkillFrom = skillFrom;
		BattleCardBase from = skillFrom != null ? skillFrom.SkillPrm.ownerCard : null;
		IsPlayer = from != null && from.IsPlayer;
		IsEvolutionSkill = skillFrom != null && skillFrom.SkillPrm.buildInfo != null && skillFrom.SkillPrm.buildInfo._isEvolutionSkill;
		BaseCardIDFrom = from != null ? from.BaseParameter.CardId : 0;
		DivergenceId = string.Empty;
		PreviousOwnerId = -1;
	}
}
