/*
 * Attaches tags to filtered cards when this tag fires. All arguments but the last are filters, and
 * the last may name a timing. Execute picks targets from the class and in-play cards and adds
 * every tag that AIAttachSkillUtility lists for the owner to each target.
 */
using System;
using System.Collections.Generic;
using Cute;

namespace Wizard
{
	public class AIGiveTag : AIScriptArgumentExpressions
	{
		#region フィールド
		private const Int32 TIMING_TYPE_ARG_INDEX = 1;
		#endregion

		#region プロパティ
		public List<AIScriptTokenBase> Filters { get; private set; }
		public AIScriptTokenArgType TimingType { get; private set; }
		#endregion

		#region 公開メソッド
		public AIGiveTag(String text) : base(text) { }

		protected override void InitExpressions(String text)
		{
			base.InitExpressions(text);

			// フィルタリスト
			this.Filters = GetFilters(this._exprList.GetRange(0, this._exprList.Count - 1));

			// タイミングを表す引数
			var timingType = AIScriptTokenArgType.NONE;
			var timingExpr = this._exprList[this._exprList.Count - 1];
			// If the last expression is not a timing token, TimingType is not assigned here.
			if (IsTimingTokenArgType(timingExpr, out timingType))
			{
				this.TimingType = timingType;
			}
		}

		public override void Execute(AIVirtualCard tagOwner, AIVirtualField field, List<Int32> playPtn, AISituationInfo situation = null)
		{
			// A WHEN_DESTROY tag runs only once the owner is dead; every other timing runs only
			// while the owner is alive.
			if (TimingType == AIScriptTokenArgType.WHEN_DESTROY)
			{
				if (!tagOwner.IsDead)
				{
					return;
				}
			}
			else if (tagOwner.IsDead)
			{
				return;
			}
			var targets = AIFilteringUtility.MultipleFiltering(field.CardListSet.BothClassAndInplayCards, this.Filters, tagOwner, playPtn, situation, true);
			if (targets.IsNotNullOrEmpty())
			{
				// The tag set is looked up once from the owner's BaseId and side and then shared
				// by all targets.
				var tags = AIAttachSkillUtility.GetAttachTags(field.AI, tagOwner.BaseId, tagOwner.IsAlly);
				for (Int32 i = 0; i < targets.Count; ++i)
				{
					var card = targets[i];
					// Each tag is added both to the card's attached list and to its tag container;
					// with 2 targets and 3 tags, that makes 6 additions of each kind.
					for (Int32 j = 0; j < tags.Count; ++j)
					{
						card.AttachedTags.Add(tags[j]);
						card.TagCollectionContainer.AddTag(tags[j], card);
					}
				}
			}
		}
		#endregion
	}
}
