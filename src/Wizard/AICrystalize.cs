/*
 * Evaluates each expression against the owner with an empty play pattern. Each result is appended,
 * as an integer and in expression order, to the owner's crystalize cost list.
 */
namespace Wizard
{
	/// <summary>
	/// 結晶化コストを持たせる効果
	/// </summary>
	public class AICrystalize : AIScriptArgumentExpressions
	{
		public AICrystalize( string text ) : base( text ) { }

		public void RegisterSelfToOwner(AIVirtualCard owner, AIVirtualField field)
		{
			for ( int i = 0; i < _exprList.Count; ++i )
			{
				var val = (int)EvalArg( i, owner, EnemyAI.EmptyPlayPtn, field );
				owner.CrystalizeCostList = AIParamQuery.AddElementToList( val, owner.CrystalizeCostList, false );
			}
		}
	}
}
