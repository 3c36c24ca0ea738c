/*
 * Simulates damage from a clash-related effect and predicts whether that damage would kill one of
 * the remaining attackers. The damage amount is the last expression, and the base class takes the
 * filters and a select type from the others. Execute damages either all targets or random ones.
 * WillOtherAttackerbeKilled tests the remaining attackers one at a time against damage reduction
 * and barriers. GetClashDamageExpectation returns the amount only when the first argument names
 * the opponent.
 */
namespace Wizard
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// ダメージを受けるタグ。
	/// </summary>
	public class AIClashDamage : AIFiltersAndSelectTypeArgument
	{
		/// <summary>
		/// ダメージ値の定義。
		/// </summary>
		public AIPolishConvertedExpression Damage { get; private set; }

		/// <summary>
		/// The first token of the first expression decides the side in GetClashDamageExpectation.
		/// </summary>
		private readonly int SIDE_ARG_INDEX = 0;    // 任意のトークンを含む
		/// <summary>
		/// This is counted from the end, so Damage is always the last expression.
		/// </summary>
		private readonly int DAMAGE_ARG_OFFSET = 1; // Damageが最終引数


		/// <summary>
		/// The base class reads the select type at this offset, which is one place ahead of the
		/// damage expression at offset 1.
		/// </summary>
		protected override int SELECT_TYPE_OFFSET
		{
			get
			{
				return 2;
			}
		}

		/// <summary>
		/// コンストラクタ。
		/// </summary>
		/// <param name="text">効果の文字列。</param>
		public AIClashDamage( string text ) : base( text ) { }

		protected override void InitExpressions(string text)
		{
			base.InitExpressions(text);
			// Runs after base.InitExpressions so that _exprList is already filled.
			Damage = _exprList[_exprList.Count - DAMAGE_ARG_OFFSET];
		}

		/// <summary>
		/// タグの効果を実行する。
		/// </summary>
		/// <param name="tagOwner">タグオーナー。</param>
		/// <param name="field">フィールド。</param>
		/// <param name="playPtn">プレイパターン。</param>
		/// <param name="situation">シチュエーション。</param>
		public override void Execute(
			AIVirtualCard tagOwner,
			AIVirtualField field,
			List<int> playPtn,
			AISituationInfo situation = null
		)
		{
			List<AIVirtualCard> targets = GetTargetsFromField( tagOwner, field, playPtn, situation );

			// With no targets, the damage expression is never evaluated.
			if ( targets == null || targets.Count <= 0 ) { return; }
			// ダメージ値を取得する。
			var damage = (int)Damage.EvalArg( tagOwner, playPtn, field, situation );
			// Only ALL_SELECT and RANDOM_SELECT deal damage. Any other select type leaves the
			// field unchanged.
			switch ( SelectType )
			{
			case AIScriptTokenArgType.ALL_SELECT:
				AISkillSimulationUtility.DamageAll( targets, tagOwner, field, damage, situation );
				break;
			case AIScriptTokenArgType.RANDOM_SELECT:
				AISkillSimulationUtility.DamageRandom( targets, tagOwner, field, damage, situation );
				break;
			default:
				break;
			}
		}

		/// <summary>
		/// クラッシュ対抗で、残りの攻撃者の攻撃でキルされるかどうかを返す。
		/// </summary>
		/// <param name="tagOwner">タグオーナー</param>
		/// <param name="situation">シチュエーション</param>
		/// <param name="restAttackers">残りの攻撃者</param>
		/// <param name="field">場</param>
		/// <param name="playPtn"></param>
		/// <returns></returns>
		public bool WillOtherAttackerbeKilled( AIVirtualCard tagOwner, AISituationInfo situation, List<AIVirtualCard> restAttackers, AIVirtualField field, List<int> playPtn )
		{
			// 攻撃者の攻撃で何体キルされるのか
			List<AIVirtualCard> targets = GetFilteredTargets( restAttackers, tagOwner, playPtn, situation );
			// Filters restAttackers directly rather than the field, so only attackers that pass
			// the filters are tested. With none left, the result is false.
			if ( targets == null || targets.Count <= 0 ) { return false; }

			// ダメージ値を取得する。
			var damage = (int)Damage.EvalArg( tagOwner, playPtn, field, situation );

			for( int roopConut = 0;roopConut<targets.Count;roopConut++)
			{
				// 盾込みで死ぬか
				var currentTarget = targets[roopConut];
				AIRemoveBarrierSimulationInfo currentTargetBarrier = null;

				// 盾持ってるか
				if( field.AllAttackBarrierList != null )
				{
					// Finds the first simulated barrier owned by this target. Without a barrier
					// list, each target is tested as having no barrier.
					currentTargetBarrier = field.AllAttackBarrierList.Find(
						( AIRemoveBarrierSimulationInfo info ) =>
					{
						return info.Owner.IsSameCard( currentTarget );
					});
				}

				bool isKilled = false;
				if( currentTargetBarrier != null )
				{
					// The damage first goes through the target's SimulateDamageShield and then
					// through the barrier's SimulateDamageAmount, and the result is compared with
					// the target's life. If they turn 5 damage into 3, a target with 3 life counts
					// as killed, because the comparison uses <=.
					isKilled = currentTarget.Life <= currentTargetBarrier.SimulateDamageAmount
					(
						currentTarget.SimulateDamageShield( damage, true, false ),
						true
					);

					// Runs the target's when-damaged barrier removal against the shared barrier
					// list. It uses field.BestPlayPtn rather than playPtn and passes the filtered
					// targets.
					if( currentTarget.TagCollectionContainer.RemoveBarrierTags != null )
					{
						// 防御のカット処理を適用しているため、バリアについても同様に消費しなければならない
						currentTarget.TagCollectionContainer.RemoveBarrierTags.ExecuteCurrentTimingRemoveBarrier( 
							currentTarget,
							field,
							field.BestPlayPtn,
							targets,
							field.AllAttackBarrierList,
							AIScriptTokenArgType.WHEN_DAMAGED );
					}
				}
				else
				{
					// Without a barrier, only the target's own damage simulation is applied before
					// the life comparison.
					isKilled = currentTarget.Life <= currentTarget.SimulateDamageAmount( damage, true, false );
				}

				// Returns at the first target that would die, so later targets are not simulated
				// and their barriers are not consumed.
				if( isKilled )
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// 敵に与えるダメージ量を計算する
		/// </summary>
		/// <param name="tagOwner"></param>
		/// <param name="field"></param>
		/// <param name="playPtn"></param>
		/// <returns></returns>
		public int GetClashDamageExpectation( AIVirtualCard tagOwner, AIVirtualField field, 
			List<int> playPtn)
		{
			// This reads the first token without a count check, so the first expression must hold
			// at least one token.
			AIScriptTokenBase firstToken = _exprList[SIDE_ARG_INDEX].TokenList[0];
			if( firstToken is AIScriptArgumentToken )
			{
				var argType = (( AIScriptArgumentToken )firstToken).ArgumentType;
				// The damage is evaluated with no situation. An argument token other than OPPONENT
				// falls through to return 0.
				if( argType == AIScriptTokenArgType.OPPONENT )
				{
					var damage = ( int )Damage.EvalArg( tagOwner, playPtn, field, null );

					return damage;
				}
			}
			else
			{
				return 0;
			}

			return 0;
		}

		public override List<AIVirtualCard> GetFilteredTargets(
			List<AIVirtualCard> candidates, AIVirtualCard tagOwner, List<int> playPtn, AISituationInfo situation,
			bool isBlockDead = true)
		{
			// Filters by status effect with false for the flag before isBlockDead, the same as the
			// other clash tags.
			return AIFilteringUtility.FilteringForStatusEffectiveAbility( candidates, tagOwner, Filters, playPtn, situation,
				false, isBlockDead);
		}
	}
}
