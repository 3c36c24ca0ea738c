using System.Collections.Generic;
using System.Linq;

namespace Wizard
{
	/// <summary>
	/// The AI's handling of the skills that ask for targets: which of them fire, and which cards
	/// they should target.
	/// </summary>
	public class EnemyAI_Skill
	{
		/// <summary>
		/// Cards with an index at least this are imagined by the AI (choices, tokens) and not on the
		/// field.
		/// </summary>
		public const int CHOICE_CARD_INDEX_THRESHOLD = 100000;

		private readonly EnemyAI _ai;

		public EnemyAI_Skill(EnemyAI ai)
		{
			_ai = ai;
		}

		/// <summary>
		/// The skills of the card that ask for targets and can fire now (for its evolution, with
		/// isEvolve); transformCard is the card it is played as when it transforms on play.
		/// </summary>
		public List<SkillBase> GetActivatedSelectSkills(BattleCardBase card, bool isEvolve, out BattleCardBase transformCard)
		{
			transformCard = null;
			var result = new List<SkillBase>();
			if (card == null)
			{
				return result;
			}
			BattleCardBase actCard = card;
			SkillBase transform = card.IsInHand ? card.GetAccelerateOrCrystallizeTransformSkill() : null;
			if (transform != null && card.IsMutationPlayPp(card.SelfBattlePlayer.Pp) && transform.TransformId > 0)
			{
				transformCard = _ai.tokenManager.GetTokenFromId(transform.TransformId, _ai.IsAllyCard(card));
				if (transformCard != null)
				{
					actCard = transformCard;
				}
			}
			BattlePlayerPair pair = _ai.GetBattlePlayerPair();
			List<SkillBase> skills = actCard.GetSelectSkillsNoDuplication(actCard.GetSelectTypeSkill(isEvolve, false, false, false));
			for (int i = 0; i < skills.Count; i++)
			{
				SkillBase skill = skills[i];
				if (skill.IsSelectType && skill.CheckCondition(pair, null, new SkillConditionCheckerOption(), true)
					&& _ai.ParamQuery.GetSelectableCards(skill, pair).Count > 0)
				{
					result.Add(skill);
				}
			}
			return result;
		}

		/// <summary>
		/// The targets the AI picks for the skills of the card: for each skill, as many as it asks,
		/// the candidates that leave the virtual field best when the card acts on them.
		/// </summary>
		public List<BattleCardBase> SelectTargets(BattleCardBase card, bool isEvolve, List<int> playPtn)
		{
			BattleCardBase transformCard;
			List<SkillBase> skills = GetActivatedSelectSkills(card, isEvolve, out transformCard);
			var targets = new List<BattleCardBase>();
			BattlePlayerPair pair = _ai.GetBattlePlayerPair();
			for (int i = 0; i < skills.Count; i++)
			{
				SkillBase skill = skills[i];
				List<BattleCardBase> candidates = _ai.ParamQuery.GetSelectableCards(skill, pair).Where(c => !targets.Contains(c)).ToList();
				int count = skill.GetSkillSelectCount();
				if (count < 0)
				{
					count = candidates.Count;
				}
				List<BattleCardBase> picked = PickTargets(card, candidates, count, isEvolve, playPtn);
				targets.AddRange(picked);
			}
			return targets;
		}

		/// <summary>
		/// The best candidates for the card's action: first as its tags simulate the action on each
		/// candidate; without tags that tell, opposing cards by how much they are worth, then own
		/// cards.
		/// </summary>
		private List<BattleCardBase> PickTargets(BattleCardBase card, List<BattleCardBase> candidates, int count, bool isEvolve, List<int> playPtn)
		{
			AIVirtualField field = _ai.CurrentVirtualField;
			AIVirtualCard actor = field == null ? null : field.SearchVirtualCard(card);
			// The Target tags choose among all the candidates (none matching leaves them all).
			List<AIVirtualCard> wanted = actor == null ? null : AITargetSelectFilteringUtility.ExecuteTargetFilteringTag(actor, candidates, field, playPtn);
			var scored = new List<KeyValuePair<BattleCardBase, float>>();
			for (int i = 0; i < candidates.Count; i++)
			{
				scored.Add(new KeyValuePair<BattleCardBase, float>(candidates[i], ScoreTarget(actor, candidates[i], field, isEvolve, playPtn, wanted)));
			}
			scored.Sort((a, b) => b.Value.CompareTo(a.Value));
			var result = new List<BattleCardBase>();
			for (int i = 0; i < scored.Count && result.Count < count; i++)
			{
				result.Add(scored[i].Key);
			}
			return result;
		}

		private float ScoreTarget(AIVirtualCard actor, BattleCardBase candidate, AIVirtualField field, bool isEvolve, List<int> playPtn, List<AIVirtualCard> wanted)
		{
			if (field == null || actor == null)
			{
				return _ai.IsAllyCard(candidate) ? 0f : 1f;
			}
			AIVirtualCard target = field.SearchVirtualCard(candidate);
			if (target == null)
			{
				return 0f;
			}
			if (wanted != null && !wanted.Contains(target))
			{
				return float.MinValue / 2f;
			}
			// Against the same action without a target: what every target shares tells them not apart.
			float gain = EvaluateAction(field, actor, candidate, isEvolve, playPtn) - EvaluateAction(field, actor, null, isEvolve, playPtn);
			if (gain != 0f)
			{
				return gain;
			}
			// Nothing the tags simulate tells the targets apart: an opposing card counts by what it
			// is worth, an own card a little less than nothing.
			float worth = target.IsLeader ? AILeaderLifeEvaluationUtility.GetLifeValue(target.Life) / 10f : target.EvaluateValueOnField(playPtn, true, true, false, false);
			return target.IsAlly ? -1f - worth / 100f : worth;
		}

		/// <summary>
		/// What the field is worth after the actor plays or evolves on the target (on none, for null).
		/// </summary>
		private static float EvaluateAction(AIVirtualField field, AIVirtualCard actor, BattleCardBase target, bool isEvolve, List<int> playPtn)
		{
			AIVirtualField simulated = field.Clone();
			AIVirtualCard simulatedActor = simulated.SearchVirtualCard(actor.BaseCard);
			AISituationInfo situation = isEvolve ? new AIVirtualEvolutionInfo(simulatedActor) : (AISituationInfo)new AIPlayEvaluationInfo(simulatedActor, null, null);
			if (target != null)
			{
				situation.SetSingleTargetInInfo(simulated.SearchVirtualCard(target), TargetSelectType.Default, AIScriptTokenArgType.TARGET_SELECT);
			}
			if (isEvolve)
			{
				simulated.SimulateEvolution(simulatedActor, situation);
			}
			else
			{
				PlaySimulationType playType;
				simulated.SimulatePlay(simulatedActor, simulatedActor.GetUseCost(simulated.AllyPp, playPtn, situation, out playType), playPtn, situation);
			}
			return simulated.Evaluate(playPtn);
		}
	}
}
