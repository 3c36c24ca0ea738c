/*
 * Decides whether a summoned card adds to the owner's rally count. The owner's tags are tried in
 * order, and the first tag whose condition holds and whose filters match the summoned card makes
 * the answer true. If no tag gets that far, the answer is false.
 */
namespace Wizard
{
    public class RallyCountPlusTagCollection : TagCollection
	{
		/******************************
		 * 明示的にコンストラクタを定義
		 ******************************/
		//基本コンストラクタ
		public RallyCountPlusTagCollection()
		{
		}

		//クローン用コンストラクタ
		private RallyCountPlusTagCollection(RallyCountPlusTagCollection tagCollection)
			: base(tagCollection)
		{
		}

		/******************************
		 * Overrides
		 ******************************/
		public override TagCollection Clone()
		{
			return new RallyCountPlusTagCollection(this);
		}

		/******************************
		 * Behavior
		 ******************************/
		public bool CanAppendRallyCount(AIVirtualCard tagOwner, AIVirtualCard summonedCard)
		{
			//オーナー、召喚対象共に生存している 召喚対象が自身と同じ陣営
			if (null == tagOwner || tagOwner.IsDead || null == summonedCard || summonedCard.IsDead || tagOwner.IsAlly != summonedCard.IsAlly || !this.HasTag)
			{
				return false;
			}

			AIVirtualField field = tagOwner.SelfField;

			for (int i = 0; i < TagList.Count; ++i)
			{
				var tag = TagList[i];
				var rallyArg = tag.ArgumentExpressions as AIFiltersArgument;
				// Both checks use EnemyAI.EmptyPlayPtn rather than a pattern from the caller.
				// Because of the &&, the filters run only when the condition passes. Each tag's
				// argument is read as an AIFiltersArgument.
				if (tag.CheckCondition(tagOwner, EnemyAI.EmptyPlayPtn, field) &&
					AIFilteringUtility.CheckMatchTargetFiltering(summonedCard, null, rallyArg.Filters, EnemyAI.EmptyPlayPtn, tagOwner))
				{
					return true;
				}
			}

			return false;
		}
	}
}
