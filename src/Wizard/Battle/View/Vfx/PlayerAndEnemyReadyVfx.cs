/*
 * Sets up both status panels at battle start in one instant step, then waits 0.5 s. Both branches
 * show PP/EP, play the mana sound, make both panels always visible and set the deck and hand
 * counts. They differ only in how the player's PP/EP visibility is chosen.
 */
using UnityEngine;

namespace Wizard.Battle.View.Vfx
{
	public class PlayerAndEnemyReadyVfx : SequentialVfxPlayer
	{
		/// <summary>
		/// Each side's shown deck is its maximum deck count minus this value. For example, a
		/// maximum of 40 shows a deck of 37 and a hand of 3.
		/// </summary>
		private const int INIT_HAND_CARD_NUM = 3;
		public PlayerAndEnemyReadyVfx(BattlePlayerBase battlePlayer, BattlePlayerBase battleEnemy)
		{
			Register(InstantVfx.Create(delegate
			{
				if (GameMgr.GetIns().IsWatchBattle)
				{
					// In watch mode, the player's PP/EP shows when isFirstPlayer returns 0,
					// instead of following the player's turn flag.
					bool isPlayerShow = ToolboxGame.RealTimeNetworkAgent.isFirstPlayer() == 0;
					battlePlayer.StatusPanelControl.ShowPpEp(isPlayerShow, false);
					GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_APPEAR_MANA);
					// The enemy's PP/EP shows only when its EpTotal, cast to int, is 2 or less.
					battleEnemy.StatusPanelControl.ShowPpEp((int)(battleEnemy.EpTotal) <= 2, false);
					battlePlayer.StatusPanelControl.ShowStatusPanelAlways();
					battleEnemy.StatusPanelControl.ShowStatusPanelAlways();
					battlePlayer.StatusPanelControl.SetDeck(battlePlayer.BattleMgr.GetMaxDeckCount(true) - INIT_HAND_CARD_NUM);
					battlePlayer.StatusPanelControl.SetHandCount(INIT_HAND_CARD_NUM);
					battleEnemy.StatusPanelControl.SetDeck(battleEnemy.BattleMgr.GetMaxDeckCount(false) - INIT_HAND_CARD_NUM);
					battleEnemy.StatusPanelControl.SetHandCount(INIT_HAND_CARD_NUM);
				}
				else
				{
					battlePlayer.StatusPanelControl.ShowPpEp(battlePlayer.IsSelfTurn, false);
					GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_APPEAR_MANA);
					battleEnemy.StatusPanelControl.ShowPpEp((int)(battleEnemy.EpTotal) <= 2, false);
					battlePlayer.StatusPanelControl.ShowStatusPanelAlways();
					battleEnemy.StatusPanelControl.ShowStatusPanelAlways();
					battlePlayer.StatusPanelControl.SetDeck(battlePlayer.BattleMgr.GetMaxDeckCount(true) - INIT_HAND_CARD_NUM);
					battlePlayer.StatusPanelControl.SetHandCount(INIT_HAND_CARD_NUM);
					battleEnemy.StatusPanelControl.SetDeck(battleEnemy.BattleMgr.GetMaxDeckCount(false) - INIT_HAND_CARD_NUM);
					battleEnemy.StatusPanelControl.SetHandCount(INIT_HAND_CARD_NUM);
				}
			}));

			Register(WaitVfx.Create(0.5f));
		}
	}

}
