/*
 * Simulates a barrier that cuts or clips damage for the followers an effect targets.
 * InitExpressions first lets the base tag parse triggers and target filters, then builds one
 * barrier simulator from the expression list using the two offset constants. Execution through
 * RunTagMethod, ApplyToTargets and ApplyToCertainTarget each narrow the targets first and then
 * hand them to that simulator, so InitExpressions must run before any of them.
 */
namespace Wizard
{
	using System.Collections.Generic;

	// [<障壁>],[<カットorクリップ>,<切替値>,<フィルタ>...]
	//
	// <カットorクリップ>はトークンIDで識別
	// 0 = カット
	// 1 = クリップ
	//
	// <切替値>はこれより下か上で切り替え
	// 例：1なら以下で切替
	//
	// <フィルタ>：第1フィルタは必ず空文字を設定する
	// 2個目以降で条件絞り込む
	public class AIClashBarrier : AITriggerAndTargetFiltersTagBase
	{
		/// <summary>
		/// Created once in InitExpressions and shared by every apply path; it stays null until
		/// then.
		/// </summary>
		private AIBarrierSimulator _barrierSimulator = null;

		/// <summary>
		/// These two offsets tell the simulator where the cut-or-clip type and the switch value sit
		/// in the expression list.
		/// </summary>
		private readonly int CUT_OR_CLIP_TYPE_OFFSET = 2;
		private readonly int CUT_OR_CLIP_VALUE_OFFSET = 1;

		/// <summary>
		/// The base class reads this as the first offset that is not a filter, so it is tied to the
		/// same type offset the simulator uses.
		/// </summary>
		protected override int NON_FILTER_FIRST_OFFSET
		{
			get
			{
				return CUT_OR_CLIP_TYPE_OFFSET;
			}
		}

		public AIClashBarrier( string text ) : base( text ) { }

		protected override void InitExpressions(string text)
		{
			base.InitExpressions(text);

			// Built after base.InitExpressions so that _exprList is already filled when the
			// simulator reads it.
			_barrierSimulator = AIPlayTagInitializingUtility.CreateBarrierSimulator( _exprList, CUT_OR_CLIP_TYPE_OFFSET, CUT_OR_CLIP_VALUE_OFFSET );
		}

		protected override void RunTagMethod(List<AIVirtualCard> targets, AIVirtualField field, AIVirtualCard tagOwner,
			List<int> playPtn, AISituationInfo situation)
		{
			base.RunTagMethod(targets, field, tagOwner, playPtn, situation);

			// The base step runs first, then the same targets get the barrier.
			_barrierSimulator.GiveBarrier( targets, field, tagOwner, playPtn, situation );
		}

		/// <summary>
		/// この効果のターゲット全てに対して障壁を追加する。
		/// このタグのトリガーが成立している場合のみ。
		/// </summary>
		/// <param name="triggerCard">トリガーカード</param>
		/// <param name="tagOwner">障壁を展開して対象に適用する効果</param>
		/// <param name="playPtn"></param>
		/// <param name="field"></param>
		/// <param name="situation"></param>
		/// <param name="simBarrierList">展開されているシミュレート用の障壁情報</param>
		public void ApplyToTargets
		(
			AIVirtualCard triggerCard,
			AIVirtualCard tagOwner,
			List<int> playPtn,
			AIVirtualField field,
			AISituationInfo situation,
			ref List<AIRemoveBarrierSimulationInfo> simBarrierList
		)
		{
			// When the trigger card does not meet this tag's trigger, simBarrierList is left
			// unchanged.
			if ( !CheckTriggerLegal( triggerCard, tagOwner, playPtn, situation ) ) { return; }
			List<AIVirtualCard> targets = GetTargets( tagOwner, field, playPtn, situation );

			_barrierSimulator.ApplyToTargets( targets, tagOwner, field, playPtn, situation, ref simBarrierList );
		}

		/// <summary>
		/// このタグの効果を指定した対象のみに対して障壁を追加する。
		/// </summary>
		/// <param name="tagOwner">障壁持ってる君</param>
		/// <param name="playPtn"></param>
		/// <param name="situation"></param>
		/// <param name="simBarrier"></param>
		public void ApplyToCertainTarget
		(
			AIVirtualCard tagOwner,
			AIVirtualCard trrigerCard,
			AIVirtualCard targetCard,
			List<int> playPtn,
			AISituationInfo situation,
			ref AIRemoveBarrierSimulationInfo simBarrier
		)
		{
			// The checks short-circuit in order: the barrier must belong to targetCard, the
			// trigger must be legal, the target must be a follower in this play pattern, and it
			// must pass the target filters, which get no extra card list.
			if
			( 
				simBarrier.Owner.IsSameCard( targetCard ) &&
				CheckTriggerLegal( trrigerCard, tagOwner, playPtn, situation ) &&
				targetCard.IsFollower( playPtn ) &&
				AIFilteringUtility.CheckMatchTargetFiltering( targetCard, null, TargetFilters, playPtn, tagOwner, situation )
			)
			{
				_barrierSimulator.ApplyToCertainTarget( tagOwner, playPtn , situation, ref simBarrier );
			}
		}

		protected override List<AIVirtualCard> GetFilteredTargets(
			List<AIVirtualCard> candidates, AIVirtualCard tagOwner, List<int> playPtn, AISituationInfo situation,
			bool isBlockDead = true)
		{
			// Uses status-effect filtering with false for the flag before isBlockDead, which
			// defaults to true.
			return AIFilteringUtility.FilteringForStatusEffectiveAbility( candidates, tagOwner, TargetFilters,
				playPtn, situation, false, isBlockDead);
		}
	}
}
