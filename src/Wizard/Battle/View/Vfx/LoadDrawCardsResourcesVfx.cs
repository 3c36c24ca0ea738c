/*
 * Each card's LoadResource effect is registered on this parallel player so the loads run side by
 * side; an empty sequence registers nothing.
 */
using System.Collections.Generic;

namespace Wizard.Battle.View.Vfx
{
	/// <summary>
	/// ドローするカードのリソースを一括で読み込みを行うVFX
	/// </summary>
	public class LoadDrawCardsResourcesVfx : ParallelVfxPlayer
	{
		public LoadDrawCardsResourcesVfx(IEnumerable<BattleCardBase> m_drawCards)
		{
			foreach (BattleCardBase card in m_drawCards)
			{
				Register(card.LoadResource());
			}
		}
	}
}
