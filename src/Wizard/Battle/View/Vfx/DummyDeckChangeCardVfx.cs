/*
 * Makes the deck model show changeCount plus one active holder cards. It treats the first
 * inactiveCount entries as the inactive ones.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Wizard.Battle.View.Vfx
{
	public class DummyDeckChangeCardVfx : VfxBase
	{
		private readonly bool m_isPlayer;
		private readonly int _changeCount;

		public DummyDeckChangeCardVfx(bool isPlayer, int changeCount)
		{
			m_isPlayer = isPlayer;
			_changeCount = changeCount;
		}

		public override void Play()
		{
			IList<GameObject> deckModel = BattleManagerBase.GetIns().GetCardParameterListInfo(m_isPlayer).HolderCards;
			// Example: 10 holders with 4 active and changeCount 5 gives addCount 5 - 3 = 2.
			// Indices 5 and 4 are then activated.
			int addCount = _changeCount - (deckModel.Where(s => s.activeSelf).Count() - 1);
			int inactiveCount = deckModel.Where(s => !s.activeSelf).Count();
			if (addCount > 0)
			{
				for (int index = 0; index < addCount; ++index)
				{
					if (inactiveCount - (index + 1) >= 0)
						deckModel[inactiveCount - (index + 1)].SetActive(true);
					else
					{
						// When no inactive holder is left, new deck cards are requested from the
						// battle loader instead.
						BattleManagerBase.GetIns().SBattleLoad.AddDeckCards(addCount - 1, m_isPlayer);
						break;
					}
				}
			}
			else
			{
				// A negative addCount deactivates that many holders, starting just past the
				// inactive block.
				for (int index = 0; index < addCount * -1; ++index)
					deckModel[inactiveCount + index].SetActive(false);
			}
			IsEnd = true;
		}
	}
}
