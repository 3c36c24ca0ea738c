/*
 * Brings a newly built virtual field up to date with the changes recorded in an
 * AIFieldDiffSituationInfo at the start of a simulation. ExecuteAIProcesses first maps the
 * selected BattleCardBase targets to virtual cards. It then replays summon attach tags for cards
 * newly put into play, and finally repeats the buff, survived and heal increments as many times as
 * each card's recorded count. The heal step also records heal counts in the field's
 * HealRecorderCollection and runs heal attach tags with the selected targets.
 * GenerateBuildParameter packages the tag collections together with that heal recorder.
 */
using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// Fieldの初期化処理Utility
	/// </summary>
	public static class AIVirtualFieldInitializeUtility
	{
		/// <summary>
		/// Simulationの最初に実行処理
		/// </summary>
		/// <param name="field"></param>
		/// <param name="diff"></param>
		/// <param name="selectedSkillTargets"></param>
		/// <param name="attachedTagCollection"></param>
		/// <param name="activateCountRecorder"></param>
		public static void ExecuteAIProcesses(AIVirtualField field, AIFieldDiffSituationInfo diff, List<BattleCardBase> selectedSkillTargets, AIAttachedTagCollection attachedTagCollection, AISkillActivateCountRecorder activateCountRecorder)
		{
			// Targets are resolved first because only the heal step uses them. The result is null
			// when there are no selections or none are found on the field.
			List<AIVirtualCard> selectedSkillTargetVirtualCards = GetVirtualSelectedSkillTargets(selectedSkillTargets, field);
			ExecuteSummonAttachTagToNewAddedInplayCards(diff, field, attachedTagCollection);
			ExecuteAllIncrementBuff(diff, activateCountRecorder);
			ExecuteAllIncrementSurvived(diff, activateCountRecorder);
			ExecuteAllIncrementHeal(diff, field, selectedSkillTargetVirtualCards, attachedTagCollection, activateCountRecorder);
		}

		/// <summary>
		/// Virtual用AttachTagCollectionの生成
		/// </summary>
		/// <param name="field"></param>
		/// <param name="attachedTagCollection"></param>
		/// <param name="removedTagCollection"></param>
		/// <returns></returns>
		public static AIVirtualFieldBuildParameterCollction GenerateBuildParameter(AIVirtualField field, AIAttachedTagCollection attachedTagCollection, AIRemovedTagCollection removedTagCollection)
		{
			// HealRecorderCollection is null when there is no field yet.
			return new AIVirtualFieldBuildParameterCollction
			{
				AttachedTagCollection = attachedTagCollection,
				RemovedTagCollection = removedTagCollection,
				HealRecorderCollection = field == null ? null : field.HealRecorderCollection
			};
		}

		/// <summary>
		/// SelectedSkillTargetsに対応するVirtualField上のCardを取得します
		/// </summary>
		/// <param name="selectedSkillTargets"></param>
		/// <param name="field"></param>
		/// <returns></returns>
		private static List<AIVirtualCard> GetVirtualSelectedSkillTargets(List<BattleCardBase> selectedSkillTargets, AIVirtualField field)
		{
			if (selectedSkillTargets == null)
			{
				// A null input gives null rather than an empty list. ret also stays null if no
				// target is matched.
				return null;
			}
			List<AIVirtualCard> ret = null;
			for (int i = 0; i < selectedSkillTargets.Count; ++i)
			{
				AIVirtualCard virtualTarget = FindVirtualCardFromField(selectedSkillTargets[i], field);
				if (virtualTarget != null)
				{
					ret = AIParamQuery.AddElementToList(virtualTarget, ret, false);
				}
			}
			return ret;
		}

		/// <summary>
		/// 新しく場に出た味方カードに対するTagを発動する
		/// </summary>
		/// <param name="situation"></param>
		/// <param name="field"></param>
		/// <param name="attachedTagCollection"></param>
		private static void ExecuteSummonAttachTagToNewAddedInplayCards(AIFieldDiffSituationInfo situation, AIVirtualField field, AIAttachedTagCollection attachedTagCollection)
		{
			if (situation.NewAddedInplayCardsWithInplayIndex == null)
			{
				return;
			}
			for (int i = 0; i < situation.NewAddedInplayCardsWithInplayIndex.Count; i++)
			{
				Tuple<AIVirtualCard, int> newAddedInplayCardWithInplayIndex = situation.NewAddedInplayCardsWithInplayIndex[i];
				// Each entry pairs a newly placed card with its in-play index. The index is passed
				// to the attach-tag lookup so the tag knows the card's position.
				var card = newAddedInplayCardWithInplayIndex.first;
				int inplayIndex = newAddedInplayCardWithInplayIndex.second;
				AIAttachTagExecutingInformation executeInfo = AIAttachSkillUtility.GetSummonAttachTagExecutingInfo(card, field, EnemyAI.EmptyPlayPtn, inplayIndex, situation);
				if (executeInfo != null)
				{
					// Summon attach tags get no selected targets. The diff's SummonCardList is
					// passed instead.
					AIAttachSkillUtility.ExecuteAttachTagOnField(executeInfo, field, attachedTagCollection, null, situation.SummonCardList, true);
				}
			}
		}

		/// <summary>
		/// すべてのBuffIncrement処理を行います
		/// </summary>
		/// <param name="situation"></param>
		/// <param name="activateCountRecorder"></param>
		private static void ExecuteAllIncrementBuff(AIFieldDiffSituationInfo situation, AISkillActivateCountRecorder activateCountRecorder)
		{
			if (situation.BuffCountChangedInplayCardList == null)
			{
				return;
			}
			for (int cardIndex = 0; cardIndex < situation.BuffCountChangedInplayCardList.Count; cardIndex++)
			{
				Tuple<AIVirtualCard, int> diffData = situation.BuffCountChangedInplayCardList[cardIndex];
				AIVirtualCard card = diffData.first;
				int replaceCount = diffData.second;
				// The increment is repeated once per recorded count. A count of 0 or less makes no
				// calls.
				for (int i = 0; i < replaceCount; ++i)
				{
					activateCountRecorder.IncrementBuff(card, EnemyAI.EmptyPlayPtn, situation);
				}
			}
		}

		/// <summary>
		/// すべてのSurvivedIncrement処理を行います
		/// </summary>
		/// <param name="situation"></param>
		/// <param name="activateCountRecorder"></param>
		private static void ExecuteAllIncrementSurvived(AIFieldDiffSituationInfo situation, AISkillActivateCountRecorder activateCountRecorder)
		{
			if (situation.DamagedCountChangedInplayCardList == null)
			{
				return;
			}
			for (int cardIndex = 0; cardIndex < situation.DamagedCountChangedInplayCardList.Count; cardIndex++)
			{
				Tuple<AIVirtualCard, int> diffData = situation.DamagedCountChangedInplayCardList[cardIndex];
				AIVirtualCard card = diffData.first;
				int replaceCount = diffData.second;
				for (int i = 0; i < replaceCount; ++i)
				{
					activateCountRecorder.IncrementSurvived(card, EnemyAI.EmptyPlayPtn, situation);
				}
			}
		}

		/// <summary>
		/// すべてのHealIncrement処理を行います
		/// </summary>
		/// <param name="situation"></param>
		/// <param name="field"></param>
		/// <param name="selectedTargets"></param>
		/// <param name="attachedTagCollection"></param>
		/// <param name="activateCountRecorder"></param>
		private static void ExecuteAllIncrementHeal(AIFieldDiffSituationInfo situation, AIVirtualField field, List<AIVirtualCard> selectedTargets, AIAttachedTagCollection attachedTagCollection, AISkillActivateCountRecorder activateCountRecorder)
		{
			if (situation.HealCountChangedInplayCardList == null)
			{
				return;
			}
			for (int cardIndex = 0; cardIndex < situation.HealCountChangedInplayCardList.Count; ++cardIndex)
			{
				Tuple<AIVirtualCard, int> diffData = situation.HealCountChangedInplayCardList[cardIndex];
				AIVirtualCard card = diffData.first;
				int replaceCount = diffData.second;
				// A one-element list holding the healed card, which the heal attach tag receives
				// as its life-restore target.
				List<AIVirtualCard> tryRestoreTargetLife = new List<AIVirtualCard>() { card };
				// The ally card uses the AI's turn count and the enemy card uses the opponent's
				// turn.
				int turn = card.IsAlly ? field.AI.TurnCount : field.AI.OPPONENT.Turn;
				for (int i = 0; i < replaceCount; ++i)
				{
					// A heal count is recorded only on the card's own turn, but the attach tag and
					// IncrementHeal run on every repetition. Example: count 2 on the other side's
					// turn gives 0 records, 2 tag runs and 2 increments.
					if (card.IsSelfTurn)
					{
						field.HealRecorderCollection.AppendHealCount(turn, card, card.IsAlly);
					}
					AIAttachTagExecutingInformation healExecuteInfo = AIAttachSkillUtility.GetHealAttachTagExecutingInfo(card, card.SelfField, EnemyAI.EmptyPlayPtn, situation);
					if (healExecuteInfo != null)
					{
						AIAttachSkillUtility.ExecuteAttachTagOnField(healExecuteInfo, card.SelfField, attachedTagCollection, selectedTargets, tryRestoreTargetLife, false);
					}
					activateCountRecorder.IncrementHeal(card, EnemyAI.EmptyPlayPtn, null);
				}
			}
		}

		/// <summary>
		/// popしたターゲットカードに対しそのVirtualFieldを検索し返却
		/// VirtualField未作成時(ex:最初)はnullを、見つからなかった場合もnullを返却
		/// </summary>
		/// <param name="origin"></param>
		/// <param name="field"></param>
		/// <returns></returns>
		private static AIVirtualCard FindVirtualCardFromField(BattleCardBase origin, AIVirtualField field)
		{
			// Also returns null when no card matches.
			if (field == null)
			{
				return null;
			}
			// Referable cards are searched before enemy hand cards, and the first IsEqual match is
			// returned.
			for (int i = 0; i < field.CardListSet.AllReferableCards.Count; i++)
			{
				var card = field.CardListSet.AllReferableCards[i];
				if(card.IsEqual(origin))
				{
					return card;
				}
			}
			for (int i = 0; i < field.EnemyHandCards.Count; i++)
			{
				var card = field.EnemyHandCards[i];
				if (card.IsEqual(origin))
				{
					return card;
				}
			}
			return null;
		}
	}
}
