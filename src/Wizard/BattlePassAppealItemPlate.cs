/*
 * Lays out one grid row of reward items and hands each item its reward. It creates item copies on
 * demand from a template and hides the slots that have no reward.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{
	public class BattlePassAppealItemPlate : MonoBehaviour
	{
		[SerializeField]
		private UIGrid _gridRoot;
		[SerializeField]
		private BattlePassAppealRewardItem _itemOrigin;

		private List<BattlePassAppealRewardItem> _itemObjList;

		public void SetData(int columnSize, List<ReceivedReward> rewardList, List<UIBase_CardManager.CardObjData> cardList, GameObject cardPool)
		{
			GenerateOdject(columnSize);
			for (int i = 0; i < _itemObjList.Count; i++)
			{
				if (i < rewardList.Count)
				{
					_itemObjList[i].SetReward(rewardList[i], cardList, cardPool);
					_itemObjList[i].gameObject.SetActive(true);
				}
				else
				{
					_itemObjList[i].gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// The serialized template counts as the first item, and clones are added until the list
		/// reaches columnSize. The list never shrinks, so a reused plate keeps its items and only
		/// resets the grid width and layout.
		/// </summary>
		void GenerateOdject(int columnSize)
		{
			_gridRoot.maxPerLine = columnSize;
			if (null == _itemObjList)
			{
				_itemObjList = new List<BattlePassAppealRewardItem>();
				_itemObjList.Add(_itemOrigin);
			}
			if (_itemObjList.Count < columnSize)
			{
				var createObjectCount = columnSize - _itemObjList.Count;
				for (int i = 0; i < createObjectCount; i++)
				{
					var obj = NGUITools.AddChild(_gridRoot.gameObject, _itemOrigin.gameObject);
					_itemObjList.Add(obj.GetComponent<BattlePassAppealRewardItem>());
				}
			}
			_gridRoot.Reposition();
		}
	}
}
