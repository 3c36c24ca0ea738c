/*
 * Builds the ranking-type drumroll. Create clones the hidden template MenuItem once per init
 * parameter and initialises each clone. It then passes their GameObjects to the
 * DrumrollScrollManager coroutine, together with the default type's index and a callback that maps
 * a selected index back to its RankingType.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Wizard.UI.Ranking
{
	public class Menu : MonoBehaviour
	{
		[SerializeField] private DrumrollScrollManager _drumroll;
		[SerializeField] private MenuItem _menuItemOriginal;
		
		private readonly List<MenuItem> _menuItemList = new List<MenuItem>();

		private void Awake()
		{
			this._menuItemOriginal.gameObject.SetActive(false);
		}

		public void Create(List<RankingMenuItemInitParam> initParamList, System.Action<RankingUI.RANKING_TYPE> selectCallback, RankingUI.RANKING_TYPE defaultRankingType)
		{
			foreach (var param in initParamList)
			{
				var go = Instantiate(this._menuItemOriginal.gameObject);
				// Clones are activated explicitly because the template they copy is kept inactive.
				go.SetActive(true);
				var item = go.GetComponent<MenuItem>();
				item.Init(param);
				this._menuItemList.Add(item);
			}

			StartCoroutine(_drumroll.CreateDrumrollScroll_Coroutine(
				this._menuItemList.Select(item => item.gameObject).ToList(),
				this._menuItemList.FindIndex(item => item.RankingType == defaultRankingType),
				index => selectCallback(this._menuItemList[index].RankingType),
				null));
		}
	}
}
