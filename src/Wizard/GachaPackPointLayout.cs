using System;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// The pack points of a pack's area: the points the player has of the pack and the button
	/// that exchanges them, usable once enough are gathered.
	/// </summary>
	public class GachaPackPointLayout : MonoBehaviour
	{
		[SerializeField]
		private GameObject _root;
		[SerializeField]
		private UILabel _labelPoint;
		[SerializeField]
		private UIButton _buttonExchange;

		public void SetActivePackPointLayout(bool isActive)
		{
			_root.SetActive(isActive);
		}

		/// <summary>Shows the pack's points; onClickExchange runs when the exchange button is pressed.</summary>
		public void SetPackPointLayout(PackConfig packConfig, Action onClickExchange)
		{
			GachaPointData pointData = packConfig.GachaPointData;
			SetActivePackPointLayout(pointData != null);
			if (pointData == null)
			{
				return;
			}
			_labelPoint.text = pointData.GachaPoint.ToString();
			_buttonExchange.isEnabled = pointData.IsExchangeableGachaPoint;
			UIEventListener.Get(_buttonExchange.gameObject).onClick = g =>
			{
				if (onClickExchange != null)
				{
					onClickExchange();
				}
			};
		}

		public static GameObject BuildPrefab()
		{
			GameObject root = new GameObject("GachaPackPointLayout");
			GachaPackPointLayout layout = root.AddComponent<GachaPackPointLayout>();
			layout._root = PrefabBuilder.Child(root, "Root");
			layout._labelPoint = PrefabBuilder.Label(layout._root, "Point");
			layout._buttonExchange = PrefabBuilder.Button(layout._root, "ExchangeButton");
			return root;
		}
	}
}
