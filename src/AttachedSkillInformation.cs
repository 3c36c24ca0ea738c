using System.Collections.Generic;

/// <summary>
/// The skills other cards have given a card (Skill_attach_skill), in lists read side by side:
/// the giving card's id and name, the giving skill and its place on its card, and the skill given.
/// </summary>
public class AttachedSkillInformation
{
	public List<int> OwnerCardIdList { get; private set; }
	public List<string> OwnerCardNameList { get; private set; }
	public List<int> CreatorSkillIndexList { get; private set; }
	public List<SkillBase> CreatorSkillList { get; private set; }
	public List<SkillBase> AttachedSkills { get; private set; }

	public AttachedSkillInformation()
	{
		OwnerCardIdList = new List<int>();
		OwnerCardNameList = new List<string>();
		CreatorSkillIndexList = new List<int>();
		CreatorSkillList = new List<SkillBase>();
		AttachedSkills = new List<SkillBase>();
	}

	public void Add(SkillBase creatorSkill, SkillBase attachedSkill)
	{
		var owner = creatorSkill.SkillPrm.ownerCard;
		OwnerCardIdList.Add(owner.CardId);
		OwnerCardNameList.Add(owner.GetName());
		CreatorSkillIndexList.Add(creatorSkill.SkillPrm.buildInfo != null ? creatorSkill.SkillPrm.buildInfo._index : 0);
		CreatorSkillList.Add(creatorSkill);
		AttachedSkills.Add(attachedSkill);
	}

	public void Remove(SkillBase attachedSkill)
	{
		int index = AttachedSkills.IndexOf(attachedSkill);
		if (index < 0)
		{
			return;
		}
		OwnerCardIdList.RemoveAt(index);
		OwnerCardNameList.RemoveAt(index);
		CreatorSkillIndexList.RemoveAt(index);
		CreatorSkillList.RemoveAt(index);
		AttachedSkills.RemoveAt(index);
	}
}
