using System;
using System.Collections.Generic;
using System.Linq;
using Wizard.Battle.Resource;

/// <summary>
/// Builds the skills of a card from its skill texts. Each text of a card (kinds, conditions,
/// targets, options, preprocesses) lists its card's skills apart by ',' (outside brackets), in the
/// same order, so the n-th part of each belongs to the n-th skill ("powerup,draw" with
/// "timing=when_play,timing=when_destroy&amp;character=me"...). Within a part, the terms of a
/// condition, an option or a preprocess are joined by '&amp;', and the groups of a target by '|'.
/// The timing of a skill is given among its conditions ("timing=when_play"); a skill without one
/// lasts while its card is in play. A skill of kind "x" is made by the class Skill_x.
/// </summary>
public partial class SkillCreator
{
	/// <summary>
	/// The texts of one skill.
	/// </summary>
	public partial class SkillBuildInfo
	{
		public string _type;
		public string _timing;
		public string _condition;
		public string _target;
		public string _option;
		public string _preprocess;
		public List<string> _parsedConditionNew = new List<string>();
		public List<string> _parsedTargetNew = new List<string>();

		/// <summary>
		/// Where the skill is on its card (0 for the first).
		/// </summary>
		public int _index;

		public bool _isEvolutionSkill;

		public string _effectPath = string.Empty;
		public string _sePath = string.Empty;
		public float _effectTime;

		public SkillBuildInfo(string type, string timing, string condition, string target, string option, string preprocess)
		{
			_type = (type ?? string.Empty).Trim();
			_timing = (timing ?? string.Empty).Trim();
			_condition = condition ?? string.Empty;
			_target = target ?? string.Empty;
			_option = option ?? string.Empty;
			_preprocess = preprocess ?? string.Empty;
			var conditionList = new List<SkillFilterCreator.ContentInfo>();
			ParseCondition(_condition, ref conditionList, ref _parsedConditionNew);
			// a card's data gives the timing among the conditions ("timing=when_play&...")
			for (int i = conditionList.Count - 1; i >= 0; i--)
			{
				if (conditionList[i].Keyword == SkillFilterCreator.ContentKeyword.timing)
				{
					if (_timing == string.Empty)
					{
						_timing = conditionList[i].Value;
					}
					_parsedConditionNew.RemoveAt(i);
				}
			}
			_parsedTargetNew = SkillFilterCreator.SplitTopLevel(_target, '|').Select(t => t.Trim()).Where(t => t != string.Empty).ToList();
			var optionValue = new SkillOptionValue(_option);
			_effectPath = optionValue.GetOption(SkillFilterCreator.ContentKeyword.effect_path, string.Empty);
			_sePath = optionValue.GetOption(SkillFilterCreator.ContentKeyword.se_path, string.Empty);
			int effectTime = optionValue.GetInt(SkillFilterCreator.ContentKeyword.effect_time, 0);
			_effectTime = effectTime / 1000f;
		}
	}

	private static readonly Dictionary<string, Type> _skillTypes = new Dictionary<string, Type>();

	protected readonly BattleCardBase _ownerCard;
	protected readonly BattlePlayerBase _selfBattlePlayer;
	protected readonly BattlePlayerBase _opponentBattlePlayer;
	protected readonly IBattleResourceMgr _resourceMgr;

	public SkillCreator(BattleCardBase ownerCard, BattlePlayerBase selfBattlePlayer, BattlePlayerBase opponentBattlePlayer, IBattleResourceMgr resourceMgr)
	{
		_ownerCard = ownerCard;
		_selfBattlePlayer = selfBattlePlayer;
		_opponentBattlePlayer = opponentBattlePlayer;
		_resourceMgr = resourceMgr;
	}

	#region parsing

	/// <summary>
	/// The terms of a text joined by '&amp;' or ',' (outside brackets).
	/// </summary>
	public static List<SkillFilterCreator.ContentInfo> ParseContentInfos(string text)
	{
		var infos = new List<SkillFilterCreator.ContentInfo>();
		foreach (var term in SkillFilterCreator.SplitTopLevel(text ?? string.Empty, '&', ','))
		{
			if (term.Trim() != string.Empty)
			{
				infos.Add(SkillFilterCreator.ParseContentInfo(term));
			}
		}
		return infos;
	}

	/// <summary>
	/// Splits a condition into its terms: each as read (conditionList) and as written (argsList).
	/// </summary>
	public static void ParseCondition(string conditionText, ref List<SkillFilterCreator.ContentInfo> conditionList, ref List<string> argsList)
	{
		foreach (var term in SkillFilterCreator.SplitTopLevel(conditionText ?? string.Empty, '&'))
		{
			string trimmed = term.Trim();
			if (trimmed == string.Empty)
			{
				continue;
			}
			conditionList.Add(SkillFilterCreator.ParseContentInfo(trimmed));
			argsList.Add(trimmed);
		}
	}

	/// <summary>
	/// The build infos of a card's skills from its texts; a text with fewer parts leaves the later
	/// skills without one. The effects, when given, follow the skills' order.
	/// </summary>
	public static List<SkillBuildInfo> CreateBuildInfos(string skill, string timing, string condition, string target, string option, string preprocess, bool isEvolutionSkill, IList<string> effectPaths = null, IList<string> sePaths = null)
	{
		var types = SkillFilterCreator.SplitTopLevel(skill ?? string.Empty, ',');
		var timings = SkillFilterCreator.SplitTopLevel(timing ?? string.Empty, ',');
		var conditions = SkillFilterCreator.SplitTopLevel(condition ?? string.Empty, ',');
		var targets = SkillFilterCreator.SplitTopLevel(target ?? string.Empty, ',');
		var options = SkillFilterCreator.SplitTopLevel(option ?? string.Empty, ',');
		var preprocesses = SkillFilterCreator.SplitTopLevel(preprocess ?? string.Empty, ',');
		var buildInfos = new List<SkillBuildInfo>();
		for (int i = 0; i < types.Count; i++)
		{
			if (types[i].Trim() == string.Empty)
			{
				continue;
			}
			var buildInfo = new SkillBuildInfo(types[i], At(timings, i), At(conditions, i), At(targets, i), At(options, i), At(preprocesses, i));
			buildInfo._index = i;
			buildInfo._isEvolutionSkill = isEvolutionSkill;
			if (string.IsNullOrEmpty(buildInfo._effectPath) && effectPaths != null && i < effectPaths.Count)
			{
				buildInfo._effectPath = effectPaths[i] ?? string.Empty;
				buildInfo._sePath = sePaths != null && i < sePaths.Count ? sePaths[i] ?? string.Empty : string.Empty;
			}
			buildInfos.Add(buildInfo);
		}
		return buildInfos;
	}

	private static string At(List<string> parts, int index)
	{
		return index < parts.Count ? parts[index].Trim() : string.Empty;
	}

	#endregion

	#region creating

	/// <summary>
	/// The skills of the owner card from its card data; the evolved side's skills are built apart,
	/// so that each side has its own.
	/// </summary>
	public SkillCollectionBase CreateSkillCollection(bool isEvolution)
	{
		var param = _ownerCard != null ? _ownerCard.BaseParameter : null;
		if (param == null)
		{
			return new SkillCollectionBase();
		}
		return CreateSkills(param.Skill, null, param.SkillCondition, param.SkillTarget, param.SkillOption, param.SkillPreprocess, isEvolution,
			isEvolution ? param.EvoSkillEffectPath : param.SkillEffectPath,
			isEvolution ? param.EvoSkillSe : param.SkillSe);
	}

	/// <summary>
	/// The skills of a card from its texts.
	/// </summary>
	public SkillCollectionBase CreateSkills(string skill, string timing, string condition, string target, string option, string preprocess, bool isEvolutionSkill, IList<string> effectPaths = null, IList<string> sePaths = null)
	{
		var skills = new SkillCollectionBase();
		foreach (var buildInfo in CreateBuildInfos(skill, timing, condition, target, option, preprocess, isEvolutionSkill, effectPaths, sePaths))
		{
			var created = Create(buildInfo, null, true);
			if (created != null)
			{
				skills.Add(created);
			}
		}
		return skills;
	}

	/// <summary>
	/// One skill from its texts; attachSkill is the skill that gives it to the card, if any, and
	/// isBattleLog whether what it does is logged. Null for a kind no class makes.
	/// </summary>
	public SkillBase Create(SkillBuildInfo buildInfo, SkillBase attachSkill, bool isBattleLog)
	{
		var skillPrm = new SkillParameter(_ownerCard, _selfBattlePlayer, _opponentBattlePlayer, _resourceMgr, buildInfo);
		var skill = CreateSkill(buildInfo._type, skillPrm, buildInfo._option);
		if (skill == null)
		{
			UnityEngine.Debug.LogWarning("unknown skill: " + buildInfo._type);
			return null;
		}
		skill.GetAttachSkill = attachSkill;
		skill.IsBattleLog = isBattleLog && IsWriteBattleLog;
		return skill;
	}

	/// <summary>Whether the skills made write in the battle log; a simulated battle's do not.</summary>
	protected virtual bool IsWriteBattleLog
	{
		get { return true; }
	}

	/// <summary>
	/// The skill of a kind; the battles that need their own kinds of skills make those.
	/// </summary>
	protected virtual SkillBase CreateSkill(string type, SkillParameter skillPrm, string option)
	{
		var skillType = FindSkillType("Skill_" + type);
		if (skillType == null)
		{
			return null;
		}
		return (SkillBase)Activator.CreateInstance(skillType, skillPrm, option);
	}

	/// <summary>
	/// The class of a kind of skill by its name, when it is a skill with the usual constructor.
	/// </summary>
	protected static Type FindSkillType(string name)
	{
		Type type;
		lock (_skillTypes)
		{
			if (!_skillTypes.TryGetValue(name, out type))
			{
				type = typeof(SkillBase).Assembly.GetType(name);
				if (type != null && (!typeof(SkillBase).IsAssignableFrom(type) || type.IsAbstract || type.GetConstructor(new[] { typeof(SkillParameter), typeof(string) }) == null))
				{
					type = null;
				}
				_skillTypes.Add(name, type);
			}
		}
		return type;
	}

	#endregion
}
