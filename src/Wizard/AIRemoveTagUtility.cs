/*
 * Applies remove tags on a virtual field at timings such as attack, clash, last word, turn end,
 * attach and necromance. For the cards holding remove tags, it asks each card's RemoveTag
 * collection which tags meet their conditions for that timing and trigger card. It then removes
 * the targeted tags, then the remove tags themselves, and drops the owner from the field's
 * tag-holder list when the container reports a tag type fully removed. Removals are recorded when
 * an AIRemovedTagCollection is passed. Last-word removals without a collection are queued on the
 * field's break-skill queue instead of running at once.
 */
using Cute;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// リムーブタグを扱うユーティリティ
	/// トークン生成と同じく外部で使われることはない
	/// </summary>
	public static class AIRemoveTagUtility
	{
		/// <summary>
		/// 攻撃前のリムーブタグ登録処理
		/// </summary>
		/// <param name="attacker">攻撃してくる側</param>
		/// <param name="target">攻撃される側</param>
		/// <param name="field">場情報</param>
		/// <param name="removedTagCollection">除去されたタグのコレクションを外部で使いたいならこいつに突っ込む</param>
		public static void OnBeforeAttack(BattleCardBase attacker, BattleCardBase target, AIVirtualField field, AIRemovedTagCollection removedTagCollection)
		{
			// Battle cards are mapped to their virtual copies; if either has no copy, nothing is
			// registered.
			AIVirtualCard actor = field.SearchVirtualCard(attacker);
			AIVirtualCard attackTarget = field.SearchVirtualCard(target);

			if (actor == null || attackTarget == null) return;

			AISituationInfo situation = new AISituationInfo(actor, attackTarget, null, AIOperationType.ATTACK);

			// 攻撃のリムーブ
			RegisterWhenAttackRemoveTag(situation, field, removedTagCollection);

			// クラッシュのリムーブ
			if (target.IsUnit) RegisterWhenClashRemoveTag(situation, field, removedTagCollection);
		}

        /// <summary>
        /// 遺言が発生した直後に入る
        /// </summary>
        /// <param name="destroyCard">消えたカード</param>
        /// <param name="field">場情報</param>
        /// <param name="removedTagCollection">除去されたタグのコレクション</param>
        public static void OnLastwordExecuted(BattleCardBase destroyCard, AIVirtualField field, AIRemovedTagCollection removedTagCollection)
        {
            AIVirtualCard destroyAiCard = field.SearchVirtualCard(destroyCard);

            if (destroyAiCard == null) return;

            RegisterWhenLastwordRemoveTag(destroyAiCard, field, removedTagCollection);
        }

		/// <summary>
		/// 攻撃時リムーブ処理
		/// </summary>
		/// <param name="attack">攻撃したカード</param>
		/// <param name="field">場情報</param>
		/// <param name="removedTagCollection">除去されたタグのコレクション</param>
		private static void RegisterWhenAttackRemoveTag(AISituationInfo attack, AIVirtualField field, AIRemovedTagCollection removedTagCollection)
		{
			AIVirtualCard tagOwner = attack.Actor;

			// The attacker is both owner and trigger, so only its own WHEN_ATTACK tags are
			// checked.
			ExecuteRemoveTag(tagOwner, field, AIScriptTokenArgType.WHEN_ATTACK, tagOwner, removedTagCollection);
		}

		/// <summary>
		/// クラッシュ時リムーブ処理
		/// </summary>
		/// <param name="attack">攻撃したカード</param>
		/// <param name="field">場情報</param>
		/// <param name="removedTagCollection">除去されたタグのコレクション</param>
		private static void RegisterWhenClashRemoveTag(AISituationInfo attack, AIVirtualField field, AIRemovedTagCollection removedTagCollection)
		{
			AIVirtualCard attacker = attack.Actor;
			AIVirtualCard target = attack.ActionTarget;

			// Clash is checked on both sides, each with the other card as trigger. The attacker's
			// tags are removed before the defender's.
			ExecuteRemoveTag(attacker, field, AIScriptTokenArgType.WHEN_CLASH, target, removedTagCollection);
			ExecuteRemoveTag(target, field, AIScriptTokenArgType.WHEN_CLASH, attacker, removedTagCollection);
		}

        /// <summary>
        /// 死亡時リムーブ処理
        /// </summary>
        /// <param name="destroyCard">死んだカード</param>
        /// <param name="field">場情報</param>
        /// <param name="collection">除去されたタグのコレクション</param>
        public static void RegisterWhenLastwordRemoveTag(AIVirtualCard destroyCard, AIVirtualField field, AIRemovedTagCollection collection)
        {
            // Only cards registered as remove-tag holders are scanned.
            if (!field.CardListSet.HasRemoveTagHolders) return;

            for(int i=0; i< field.CardListSet.RemoveTagHolders.Count; i++)
            {
                AIVirtualCard owner = field.CardListSet.RemoveTagHolders[i];

                if (owner.IsDead) continue;

                if (owner.TagCollectionContainer.RemoveTags.HasWhenLastwordRemoveTag)
                {
                    // 本体にする場合は、collectionのnullチェックを伴うので面倒。処理を二箇所にしてないのもややこしいので先にnullを潰しておく
                    if (collection == null)
                    {
                        // 発動条件を満たしているタグリスト(破壊後の情報で戦うので破壊されたカードを引数に渡す)
                        List<AIPlayTag> conditionPassedList = GetConditionPassedRemoveTagList(owner, field, AIScriptTokenArgType.WHEN_LASTWORD, destroyCard);

                        // リムーブタグ登録
                        if (conditionPassedList != null && conditionPassedList.Count > 0)
                        {
                            // Conditions are checked now against the destroyed card, but the
                            // removal runs later, when the field processes its break-skill queue.
                            // Nothing is recorded there because no collection exists.
                            field.RegistWhenBreakSKill((queue) =>
                            {
                                queue.Enqueue(() =>
                                {
                                    ExecuteRemoveTagAndRemoveSelf(conditionPassedList, owner);
                                });
                            });
                        }
                    }
                    else
                    {
                        // With a collection, the removal runs at once and is recorded.
                        ExecuteRemoveTag(owner, field, AIScriptTokenArgType.WHEN_LASTWORD, destroyCard, collection);
                    }
                }
            }
        }

        /// <summary>
        /// ターン終了時のリムーブ
        /// </summary>
        /// <param name="field">場情報</param>
        /// <param name="removedCollection">除去されたタグコレクション</param>
        /// <param name="isAlly">味方のターン終了時ならtrue</param>
        public static void RegisterWhenTurnEndRemoveTag(AIVirtualField field, AIRemovedTagCollection removedCollection, bool isAlly)
        {
            // The turn player's class card is the trigger for every WHEN_TURNEND check.
            AIVirtualCard turnPlayer = isAlly ? field.AllyClass : field.EnemyClass;

            // All referable cards are scanned, not only registered holders, and dead cards are not
            // skipped here.
            for (int i = 0; i <field.CardListSet.AllReferableCards.Count; i++)
            {
                AIVirtualCard card = field.CardListSet.AllReferableCards[i];

                if (!card.TagCollectionContainer.HasTag(AIPlayTagType.RemoveTag)) continue;

                ExecuteRemoveTag(card, field, AIScriptTokenArgType.WHEN_TURNEND, turnPlayer, removedCollection);
            }
        }

        /// <summary>
        /// 埋伏時リムーブ
        /// </summary>
        /// <param name="field">場情報</param>
        /// <param name="card">埋伏されたカード</param>
        /// <param name="removedCollection">除去されたタグのコレクション</param>
        public static void RegisterWhenAttachRemoveTag(AIVirtualField field, AIVirtualCard card, AIRemovedTagCollection removedCollection)
        {
            if (card.TagCollectionContainer.HasTag(AIPlayTagType.RemoveTag))
            {
                // The attached card is both owner and trigger.
                ExecuteRemoveTag(card, field, AIScriptTokenArgType.WHEN_ATTACH, card, removedCollection);
            }
        }

        /// <summary>
        /// 「ネクロマンス」時のremove
        /// </summary>
        /// <param name="field">場</param>
        /// <param name="removedCollection">除去されたタグのコレクション</param>
        public static void RegisterWhenNecromanceRemoveTag(AIVirtualField field, AIRemovedTagCollection removedCollection)
        {
            if (!field.CardListSet.HasRemoveTagHolders) return;

            // The ally class card is the trigger whichever side the holder is on.
            AIVirtualCard player = field.AllyClass;

            for (int i = 0; i < field.CardListSet.RemoveTagHolders.Count; i++)
            {
                AIVirtualCard owner = field.CardListSet.RemoveTagHolders[i];
                if (owner.IsDead) continue;

                if (owner.TagCollectionContainer.RemoveTags.HasWhenNecromanceRemoveTag)
                {
                    // Only holders that have a necromance remove tag are checked.
                    ExecuteRemoveTag(owner, field, AIScriptTokenArgType.WHEN_NECROMANCE, player, removedCollection);
                }
            }
        }

        /// <summary>
        /// リムーブの実行
        /// </summary>
        /// <param name="owner">消し魔</param>
        /// <param name="field">場情報</param>
        /// <param name="timing">タイミング</param>
        /// <param name="trigger">綻びさせたカード</param>
        /// <param name="collection">除去されたタグのコレクション</param>
        public static void ExecuteRemoveTag(AIVirtualCard owner, AIVirtualField field, AIScriptTokenArgType timing, AIVirtualCard trigger, AIRemovedTagCollection collection)
        {
            // 発動条件を満たしているタグリスト
            List<AIPlayTag> conditionPassedList = GetConditionPassedRemoveTagList(owner, field, timing, trigger);

            // リムーブタグ登録
            if (conditionPassedList != null && conditionPassedList.Count > 0)
            {
                // Nothing changes when no tag passes its condition.
                ExecuteRemoveTagAndRemoveSelf(conditionPassedList, owner, collection);
            }
        }

        /// <summary>
        /// リムーブ実行処理
        /// まずは、基本実行処理を通し、それが終わったものから削除する、という流れで処理を行っています
        /// </summary>
        /// <param name="conditionPassedList">発動条件を満たしているリムーブタグリスト</param>
        /// <param name="owner">タグ持ち</param>
        /// <param name="collection">集積されたタグ情報リスト（nullでも行ける）</param>
        public static void ExecuteRemoveTagAndRemoveSelf(List<AIPlayTag> conditionPassedList, AIVirtualCard owner, AIRemovedTagCollection collection = null)
        {
            // Collects the remove tags that ran, so they are removed in a second pass after every
            // target removal.
            List<AIPlayTag> consumptionList = null;
            AIVirtualField field = owner.SelfField;

            // 基本実行処理を行っていくループ
            for (int i = 0; i < conditionPassedList.Count; i++)
            {
                // For example, passed tags R1 and R2 that target A and B remove A, then B, then R1
                // and R2. That records four entries when a collection is given.
                AIPlayTag tag = conditionPassedList[i];

                // 除去タグ
                AIRemoveTag removeTag = tag.ArgumentExpressions as AIRemoveTag;

                // リムーブ除去
                RemoveTagWithUpdatingFieldCardList(owner, removeTag.Tag, field);

                // コレクションが渡されていたら、コレクションに情報を入れる
                if (collection != null)
                {
                    // The entry for a removed target comes from the remove tag's
                    // CreateRemovedTagInformation.
                    AIRemovedTagInformation removedInfo = removeTag.CreateRemovedTagInformation(owner);
                    collection.Add(removedInfo);
                }

                // 削除リストに入れる
                consumptionList = AIParamQuery.AddElementToList(tag, consumptionList, false);
            }

            // 削除リストがなければ終了
            if (consumptionList == null || consumptionList.Count <= 0) return;

            // 今度は一個ずつ消滅させるための削除実行ループ
            for (int i = 0; i < consumptionList.Count; i++)
            {
                AIPlayTag tag = consumptionList[i];

                // リムーブ除去
                RemoveTagWithUpdatingFieldCardList(owner, tag, field);

                // コレクションが渡されていたら、コレクションに情報を入れる
                if (collection != null)
                {
                    // The remove tag itself is recorded as a plain owner-and-tag entry.
                    AIRemovedTagInformation removedInfo = new AIRemovedTagInformation(owner, tag);
                    collection.Add(removedInfo);
                }
            }
        }

        /// <summary>
        /// リムーブタグ + field更新付きリムーブタグ処理
        /// </summary>
        /// <param name="owner">リムーブタグを持っているカード</param>
        /// <param name="tag">リムーブするタグ(カードのタグも更新させるので渡してください)</param>
        /// <param name="field">場</param>
        public static void RemoveTagWithUpdatingFieldCardList(AIVirtualCard owner, AIPlayTag tag, AIVirtualField field)
        {
            // The holder list is updated only when RemoveTagAndCheckIsRemovedAllThisType reports
            // true after removing the tag.
            if (owner.TagCollectionContainer.RemoveTagAndCheckIsRemovedAllThisType(tag)) // リムーブタグを実際消して、同時にすべて消したかチェック
            {
                // タグを持っているリストから外す
                field.CardListSet.RemoveCardFromTagHolder(owner, tag);
            }
        }

        /// <summary>
        /// 消し魔が満たしているリムーブタグをリストで取得する
        /// </summary>
        /// <param name="owner">消し魔</param>
        /// <param name="field">場</param>
        /// <param name="timing">消すタイミング</param>
        /// <param name="trigger">消すきっかけになったカード</param>
        /// <returns>満たしているリムーブタグリスト(満たしているタグがない場合nullを返す)</returns>
        private static List<AIPlayTag> GetConditionPassedRemoveTagList(AIVirtualCard owner, AIVirtualField field, AIScriptTokenArgType timing, AIVirtualCard trigger)
        {
            // A card without a RemoveTag collection yields null, which callers treat the same as
            // an empty list.
            if (!owner.TagCollectionContainer.HasTag(AIPlayTagType.RemoveTag)) return null;

            // The timing and trigger are passed on to
            // RemoveTagTagCollection.GetConditionPassedList, which decides which tags pass.
            return (owner.TagCollectionContainer.GetTagCollection(AIPlayTagType.RemoveTag) as RemoveTagTagCollection).GetConditionPassedList(owner, field, timing, trigger);
        }
    }
}
