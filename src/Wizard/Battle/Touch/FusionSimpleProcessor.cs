/*
 * Starts fusion target selection for a card still in hand: Start disables the menu and log buttons
 * and builds a FusionTargetSelectTouchProcessor, and End hands it on. Because CheckIsEnd always
 * returns true, this processor finishes right after starting.
 */
using UnityEngine;

namespace Wizard.Battle.Touch
{
	using Wizard.Battle.UI;
	using Wizard.Battle.View;
	using Wizard.Battle.View.Vfx;

	public class FusionSimpleProcessor : ITouchProcessor
	{
		private BattleManagerBase _battleMgr;
		private BattleCardBase _card;
		private SkillBase _selectSkill;

		private ITouchProcessor _nextProcessor = null;

		public FusionSimpleProcessor(BattleManagerBase battleMgr, BattleCardBase card, SkillBase fusionSkill)
		{
			_battleMgr = battleMgr;
			_card = card;
			_selectSkill = fusionSkill;
		}

		public VfxBase Start()
		{
			// A card no longer in hand leaves _nextProcessor null, so End passes on no follow-up
			// processor.
			if (!_card.IsInHand)
			{
				return NullVfx.GetInstance();
			}

			_battleMgr.BattleUIContainer.DisableMenu();
			BattleLogManager.GetInstance().DisableButton();

			_nextProcessor = FusionTargetSelectTouchProcessor.Create(_battleMgr, _card, _selectSkill);

			return NullVfx.GetInstance();
		}

		public VfxBase Update(float dt, Camera camera)
		{
			return NullVfx.GetInstance();
		}

		public VfxWith<ITouchProcessor> End()
		{
			return new VfxWith<ITouchProcessor>(
				NullVfx.GetInstance(),
				_nextProcessor
			);
		}

		/// <summary>
		/// Virtual, so a subclass can keep this processor running longer.
		/// </summary>
		public virtual bool CheckIsEnd()
		{
			return true;
		}
	}
}
