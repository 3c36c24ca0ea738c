/*
 * Buffs the attack and life of in-play cards on both sides that pass this tag's filters.
 * InitExpressions splits the expression list by position from the end: the last three hold the
 * attack, life and permanent-or-temporary arguments, and every expression before them becomes a
 * filter. Execute evaluates both amounts once through GetBuffValue and buffs every matching card.
 * GetBuffToTarget evaluates the same amounts for one target and returns them in an
 * AISimulationBuffInfo without changing the field.
 */
namespace Wizard
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// バフとってくるタグ。
	/// </summary>
	public class AIClashBuff : AIScriptArgumentExpressions
	{
		/// <summary>
		/// バフのタグにあるフィルタ。
		/// </summary>
		public List<AIScriptTokenBase> Filters { get; private set; }

		/// <summary>
		/// 攻撃バフを取得する式の定義。
		/// </summary>
		private AIPolishConvertedExpression _attackBuffArg;

		/// <summary>
		/// 体力バフを取得する式の定義。
		/// </summary>
		private AIPolishConvertedExpression _lifeBuffArg;

		/// <summary>
		/// 永続か一時か。
		/// </summary>
		private AIScriptTokenArgType _permOrTemp;

		/// <summary>
		/// The offsets are counted back from the end. With five expressions, attack is at index 2,
		/// life at 3 and the flag at 4, and indices 0 and 1 become filters.
		/// </summary>
		private const int ATTACK_BUFF_ARG_INDEX = 3;
		private const int LIFE_BUFF_ARG_INDEX = 2;
		private const int PERM_OR_TEMP_INDEX = 1;

		public AIClashBuff( string text ) : base( text ) { }

		protected override void InitExpressions(string text)
		{
			base.InitExpressions(text);
			// [Tag](Filter)*(攻撃)(体力)(永続or一時)

			Filters = GetFilters
			(
				_exprList.GetRange( 0, _exprList.Count - ATTACK_BUFF_ARG_INDEX )
			);
			// These are indexed rather than checked, so the list needs at least three expressions.
			_attackBuffArg = _exprList[_exprList.Count - ATTACK_BUFF_ARG_INDEX];
			_lifeBuffArg = _exprList[_exprList.Count - LIFE_BUFF_ARG_INDEX];

			// バフの一時か永続か
			AIScriptArgumentToken permOrTempToken = null;
			// Only an argument token sets the flag. Any other first token leaves _permOrTemp at
			// its default value.
			if ( (permOrTempToken = _exprList[_exprList.Count - PERM_OR_TEMP_INDEX].TokenList[0] as AIScriptArgumentToken) != null )
			{
				_permOrTemp = permOrTempToken.ArgumentType;
			}
		}

		public override void Execute(
			AIVirtualCard tagOwner,
			AIVirtualField field,
			List<int> playPtn,
			AISituationInfo situation = null
		)
		{
			// Candidates are the in-play cards of both sides.
			List<AIVirtualCard> targets = AIFilteringUtility.MultipleFiltering( field.CardListSet.BothInplayCards, Filters, tagOwner, playPtn, situation );
			// No matching card means nothing is evaluated or changed.
			if ( targets == null || targets.Count <= 0 ) { return; }

			// Any flag value other than TEMP is passed to BuffAll as a permanent buff.
			var isTemp = _permOrTemp == AIScriptTokenArgType.TEMP;

			int attackBuff = 0;
			int lifeBuff = 0;
			GetBuffValue( tagOwner, playPtn, field, situation, out attackBuff, out lifeBuff );

			AISkillSimulationUtility.BuffAll( targets, field, attackBuff, lifeBuff, isTemp, playPtn, situation );
		}

		/// <summary>
		/// 各対象のバフ値と、今回の付与バフの情報をまとめます
		/// </summary>
		/// <param name="owner">効果オーナー</param>
		/// <param name="field">場</param>
		/// <param name="target">バフ対象</param>
		/// <param name="playPtn">プレイパターン</param>
		/// <param name="situation">状況判断</param>
		/// <returns></returns>
		public AISimulationBuffInfo GetBuffToTarget
		(
			AIVirtualCard owner,
			AIVirtualField field,
			AIVirtualCard target,
			List<int> playPtn,
			AISituationInfo situation
		)
		{
			// Returns null when the target fails the filters. The check here sees all referable
			// cards, unlike Execute, which only filters in-play cards.
			if( AIFilteringUtility.CheckMatchTargetFiltering( target, field.CardListSet.AllReferableCards, Filters, playPtn,
				owner, situation ) )
			{
				int attackBuff, lifeBuff;
				GetBuffValue( owner, playPtn, field, situation, out attackBuff, out lifeBuff );
				int attack = 0;
				int life = 0;

				// The first two values carry the buff only when it is temporary and stay 0 when it
				// is permanent, while the last two always carry the evaluated amounts. For
				// example, a temporary +2/+1 gives (2, 1, 2, 1) and a permanent one gives (0, 0,
				// 2, 1).
				if( _permOrTemp == AIScriptTokenArgType.TEMP )
				{
					attack = attackBuff;
					life = lifeBuff;
				}

				return new AISimulationBuffInfo(attack, life, attackBuff, lifeBuff);
			}
			return null;
		}

		/// <summary>
		/// バフ情報を取得する。
		/// </summary>
		/// <param name="tagOwner"></param>
		/// <param name="playPtn"></param>
		/// <param name="field"></param>
		/// <param name="situation"></param>
		/// <param name="attackBuff"></param>
		/// <param name="lifeBuff"></param>
		private void GetBuffValue
		(
			AIVirtualCard tagOwner,
			List<int> playPtn,
			AIVirtualField field,
			AISituationInfo situation,
			out int attackBuff,
			out int lifeBuff
		)
		{
			// Both outputs start at 0, so a missing expression means no buff for that stat.
			attackBuff = 0;
			lifeBuff = 0;

			if ( _attackBuffArg != null )
			{
				// The evaluated result is truncated to int by the cast.
				attackBuff = (int)_attackBuffArg.EvalArg( tagOwner, playPtn, field, situation );
			}
			if ( _lifeBuffArg != null )
			{
				lifeBuff = (int)_lifeBuffArg.EvalArg( tagOwner, playPtn, field, situation );
			}
		}
	}
}
