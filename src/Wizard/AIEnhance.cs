/*
 * Evaluates each expression against the owner with an empty play pattern. Each integer result is
 * appended, in order, to the owner's enhance cost list.
 */
namespace Wizard
{
	/// <summary>
	/// 強化コスト効果
	/// </summary>
	public class AIEnhance : AIScriptArgumentExpressions
	{
		public AIEnhance( string text ) : base( text ) { }

		public void RegisterSelfToOwner(AIVirtualCard owner, AIVirtualField field)
		{
			for ( int i = 0; i < _exprList.Count; ++i )
			{
				var val = (int)EvalArg( i, owner, EnemyAI.EmptyPlayPtn, field );
				owner.EnhanceCostList = AIParamQuery.AddElementToList( val, owner.EnhanceCostList, false );
			}
		}
	}
}
