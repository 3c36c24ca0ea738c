/*
 * Hides up to num deck-model holder cards, starting right after the inactive ones. It does this
 * only while any holder card is still active.
 */
using System.Linq;

namespace Wizard.Battle.View.Vfx
{
	public class DummyDeckRemoveCardVfx : VfxBase
	{
		private readonly bool _isPlayer;
		private readonly int m_num;

		public DummyDeckRemoveCardVfx(bool isPlayer, int num)
		{
			_isPlayer = isPlayer;
			m_num = num;
		}

		public override void Play()
		{
			if (BattleManagerBase.GetIns().GetCardParameterListInfo(_isPlayer).HolderCards.Any(s => s.activeSelf))
			{
				int inactiveCount = BattleManagerBase.GetIns().GetCardParameterListInfo(_isPlayer).HolderCards.Where(s => !s.activeSelf).Count();
				for (int index = 0; index < m_num; ++index)
				{
					// The loop stops once the next index passes the player's maximum deck count.
					if (index + inactiveCount > BattleManagerBase.GetIns().GetMaxDeckCount(_isPlayer))
					{
						break;
					}
					BattleManagerBase.GetIns().GetCardParameterListInfo(_isPlayer).HolderCards[index + inactiveCount].SetActive(false);
				}
            }
			IsEnd = true;
		}
	}
}
