/*
 * Opens a first-time tips screen for the configured tips type when the button is clicked, playing
 * a toggle sound first; the Max value means no tips, and the click then does nothing.
 */
using UnityEngine;

namespace Wizard
{
	public class TipsButton : MonoBehaviour
	{
		[SerializeField]
		private UIButton _button;

		[SerializeField]
		private FirstTips.TipsType _tipsType = FirstTips.TipsType.Max;
		public FirstTips.TipsType TipsType
		{
			set
			{
				_tipsType = value;
			}
		}

		private void Awake()
		{
			UIEventListener.Get(_button.gameObject).onClick = OnClickButton;
		}

		private void OnClickButton(GameObject clickedObject)
		{
			if (_tipsType == FirstTips.TipsType.Max) return;

			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TOGGLE_ON);
			UIManager.GetInstance().StartFirstTips(_tipsType);
		}
	}
}
