/*
 * Runs the base Execute and then destroys the in-play cards, from both sides, that pass the
 * filters.
 */
namespace Wizard
{
	using System.Collections.Generic;

	// [<破壊>],<フィルター>...
	//
	// <フィルター>はトークンセットが格納される
	// 盤面に反映
	public class AIClashDestroy : AIFiltersArgument
	{
		public AIClashDestroy( string text ) : base( text ) { }

		public override void Execute(AIVirtualCard tagOwner, AIVirtualField field, List<int> playPtn, AISituationInfo situation = null)
		{
			base.Execute(tagOwner, field, playPtn, situation);
			List<AIVirtualCard> targets = GetTargetsFromField(tagOwner, field, playPtn, situation);
			if ( targets == null || targets.Count <= 0 ) { return; }
			for ( int ii = 0; ii < targets.Count; ++ii )
			{
				var card = targets[ii];
				// Skips cards that are independent, indestructible or already dead, and leaves
				// them on the field.
				if ( !card.IsIndependent && !card.IsIndestructible && !card.IsDead )
				{
					card.Destroy( situation );
				}
			}
		}

		protected override List<AIVirtualCard> GetCandidateRange( AIVirtualField field )
		{
			return field.CardListSet.BothInplayCards;
		}
	}
}
