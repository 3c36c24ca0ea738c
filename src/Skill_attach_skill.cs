using System.Collections.Generic;
using System.Linq;
using Wizard.Battle.View.Vfx;

/// <summary>
/// Gives the targets a skill of their own, written in the skill option:
/// "skill=(type=powerup&amp;timing=when_play&amp;target=(...)&amp;option=(...)&amp;voice=...)", with
/// is_evolve=true to give it to the evolved side. A given skill that lasts while its card is in
/// play starts at once on a card in play. Stop takes the given skills back.
/// </summary>
public class Skill_attach_skill : SkillBase
{
	/// <summary>
	/// The parts of the skill option that are not the skill: its voice.
	/// </summary>
	public class AttachOptionInfo
	{
		public string Voice { get; private set; }

		public AttachOptionInfo(string attachSkillOption)
		{
			var info = SkillCreator.ParseContentInfos(StripBrackets(attachSkillOption ?? string.Empty))
				.FirstOrDefault(i => i.Keyword == SkillFilterCreator.ContentKeyword.voice);
			Voice = info != null ? StripBrackets(info.Value) : string.Empty;
		}
	}

	/// <summary>
	/// The skills given, one a target.
	/// </summary>
	protected List<SkillBase> _attachSkills = new List<SkillBase>();

	public Skill_attach_skill(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	private static string StripBrackets(string text)
	{
		text = text.Trim();
		while (text.Length >= 2 && text[0] == '(' && text[text.Length - 1] == ')')
		{
			text = text.Substring(1, text.Length - 2).Trim();
		}
		return text;
	}

	/// <summary>
	/// The build info of the skill an attach option gives; the option may be the whole option of
	/// the attaching skill or only its skill part.
	/// </summary>
	public static SkillCreator.SkillBuildInfo CreateAttachSkillBuildInfo(string option, SkillParameter skillPrm)
	{
		string text = StripBrackets(option ?? string.Empty);
		var skillInfo = SkillCreator.ParseContentInfos(text).FirstOrDefault(i => i.Keyword == SkillFilterCreator.ContentKeyword.skill);
		if (skillInfo != null)
		{
			text = StripBrackets(skillInfo.Value);
		}
		var infos = SkillCreator.ParseContentInfos(text);
		System.Func<SkillFilterCreator.ContentKeyword, string> get = keyword =>
		{
			var info = infos.FirstOrDefault(i => i.Keyword == keyword);
			return info != null ? StripBrackets(info.Value) : string.Empty;
		};
		var buildInfo = new SkillCreator.SkillBuildInfo(get(SkillFilterCreator.ContentKeyword.type), get(SkillFilterCreator.ContentKeyword.timing),
			get(SkillFilterCreator.ContentKeyword.condition), get(SkillFilterCreator.ContentKeyword.target), get(SkillFilterCreator.ContentKeyword.option),
			get(SkillFilterCreator.ContentKeyword.preprocess));
		if (skillPrm != null && skillPrm.buildInfo != null)
		{
			buildInfo._isEvolutionSkill = skillPrm.buildInfo._isEvolutionSkill;
		}
		return buildInfo;
	}

	public override VfxWithLoading Start(CallParameter parameter)
	{
		var vfx = VfxWithLoadingSequential.Create();
		vfx.RegisterVfxWithLoading(CreateSkillEffect(SkillPrm.resourceMgr, parameter.targetCards));
		var buildInfo = CreateAttachSkillBuildInfo(OptionValue.GetOption(SkillFilterCreator.ContentKeyword.skill, string.Empty), SkillPrm);
		bool isEvolve = OptionValue.GetOption(SkillFilterCreator.ContentKeyword.is_evolve, "false") == "true";
		foreach (BattleCardBase targetCard in parameter.targetCards)
		{
			BattleCardBase card = targetCard;
			var skills = isEvolve ? card.EvolutionSkills : card.Skills;
			if (skills == null)
			{
				continue;
			}
			var creator = card.CreateSkillCreator(card.SelfBattlePlayer, card.OpponentBattlePlayer, SkillPrm.resourceMgr);
			SkillBase attached = creator.Create(buildInfo, this, IsBattleLog);
			if (attached == null)
			{
				continue;
			}
			skills.Add(attached);
			_attachSkills.Add(attached);
			card.SkillApplyInformation.AttachedSkillsInfo.Add(this, attached);
			BuffInfo buff = AddBuffInfoIfNeeded(card);
			var item = new BuffInfoContainer(card, buff, attached);
			buffInfoContainer.Add(item);
			BattleLog?.AddLogAttachSkill(card, attached, this);
			card.OnLoseSkillOneTime += (SkillBase loseSkill) =>
			{
				if (!buffInfoContainer.Contains(item))
				{
					return NullVfx.GetInstance();
				}
				return Detach(item);
			};
			if (attached.IsWhenInPlaySkill && card.IsInplay && !isEvolve)
			{
				vfx.RegisterToMainVfx(attached.Execute(parameter.skillProcessor, parameter.checkerOption));
			}
		}
		return vfx;
	}

	/// <summary>
	/// Takes one given skill back from its card.
	/// </summary>
	private VfxBase Detach(BuffInfoContainer item)
	{
		var card = item._targetCard;
		var attached = item._attachSkill;
		buffInfoContainer.Remove(item);
		_attachSkills.Remove(attached);
		var vfx = SequentialVfxPlayer.Create();
		if (attached.IsActive)
		{
			vfx.Register(attached.Stop());
		}
		if (card.Skills != null)
		{
			card.Skills.Remove(attached);
		}
		if (card.EvolutionSkills != null)
		{
			card.EvolutionSkills.Remove(attached);
		}
		card.SkillApplyInformation.AttachedSkillsInfo.Remove(attached);
		if (!buffInfoContainer.Any(c => c._targetCard == card))
		{
			vfx.Register(card.RemoveBuffInfo(item._buffInfo));
		}
		RegisterStop(card);
		return vfx;
	}

	public override VfxWithLoading Stop()
	{
		base.Stop();
		var vfx = SequentialVfxPlayer.Create();
		foreach (var item in buffInfoContainer.ToList())
		{
			vfx.Register(Detach(item));
		}
		return VfxWithLoading.Create(vfx);
	}
}
