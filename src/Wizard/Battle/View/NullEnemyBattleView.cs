/*
 * Enemy view with no backing player. Its hand, in-play and play-queue views are the null variants,
 * and selection prompts, attack preparation and attack-effect hiding return the shared NullVfx
 * instead of animations.
 */
using System.Collections.Generic;
using UnityEngine;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.View
{
	public class NullEnemyBattleView : BattleEnemyView
	{
		public NullEnemyBattleView()
			: base(null)
		{
			// The views are assigned here from the null factories, since base(null) passes no
			// player to build them from.
			base.HandView = CreateHandView(null);
			base.InPlayView = new NullInPlayView();
			base.PlayQueueView = CreatePlayQueueView();
		}

		public override VfxBase StartShowSelect(BattleCardBase actCard, SkillBase skill, IEnumerable<BattleCardBase> selectableCards, bool isEvol)
		{
			return NullVfx.GetInstance();
		}

		public override VfxBase PrepareCardsForAttackSequenceVfx(IBattleCardView attackInitiator, IBattleCardView attackTarget)
		{
			return NullVfx.GetInstance();
		}

		protected override HandViewBase CreateHandView(GameObject gameObject)
		{
			return new NullHandView();
		}

		protected override InPlayViewBase CreateInPlayView(GameObject gameObject)
		{
			return new NullInPlayView();
		}

		protected override PlayQueueViewBase CreatePlayQueueView()
		{
			return new NullPlayQueueView(null);
		}

		public override VfxBase HideCardAttackEffects(IList<BattleCardBase> _targetCards)
		{
			return NullVfx.GetInstance();
		}
	}
}
