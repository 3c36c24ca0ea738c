/*
 * Attack target selection for spectator mode; it reuses the base processor but sets up no touch
 * processor events.
 */
using UnityEngine;

namespace Wizard.Battle.Touch
{
    public class WatchAttackTargetSelectTouchProcessor : AttackTargetSelectTouchProcessor
	{
		public WatchAttackTargetSelectTouchProcessor(BattleManagerBase battleMgr, BattleCardBase touchCard, InputMgr inputMgr, Prediction prediction) 
            : base(battleMgr, touchCard, inputMgr, prediction)
		{
        }

		protected override void SetupTouchProcessorEvents()
		{
        }
	}
}
