/*
 * Ranking panel with no extras; Create only runs the base setup.
 */
using UnityEngine;

namespace Wizard.UI.Ranking
{
	public class NormalRanking : BaseRanking 
	{
		public void Create(int itemMaxNum)
		{
			CreateCommon(itemMaxNum);
		}
	}
}
