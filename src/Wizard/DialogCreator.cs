using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// Makes the dialogs that several screens share.
	/// </summary>
	public static class DialogCreator
	{
		public const string CARD_DETAIL_PREFAB_PATH = "UI/Dialog/CardDetail";

		/// <summary>
		/// The card detail view, made under parent on the named layer.
		/// </summary>
		public static CardDetailUI CreateCardDetailDialog(GameObject parent, string layerName)
		{
			GameObject prefab = Resources.Load<GameObject>(CARD_DETAIL_PREFAB_PATH);
			GameObject obj = NGUITools.AddChild(parent, prefab);
			UIManager.GetInstance().SetLayerRecursive(obj.transform, LayerMask.NameToLayer(layerName));
			return obj.GetComponent<CardDetailUI>();
		}

		/// <summary>
		/// Tells the rewards just received, in a reward dialog.
		/// </summary>
		public static DialogBase CreateRewardReceiveDialog(List<ReceivedReward> rewardList)
		{
			return UIManager.GetInstance().CreateRewardDialog(Data.SystemText.Get("Common_0004"), rewardList);
		}

		/// <summary>
		/// Tells the supplies received, in a reward dialog.
		/// </summary>
		public static DialogBase CreateSupplyReceiveDialog(List<ReceivedReward> supplyList)
		{
			return UIManager.GetInstance().CreateRewardDialog(Data.SystemText.Get("Common_0004"), supplyList);
		}
	}
}
