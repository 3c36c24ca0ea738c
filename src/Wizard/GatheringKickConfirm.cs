/*
 * Builds the kick confirmation dialog for one member: Create instantiates the prefab and wraps it
 * in a close dialog. Initialize fills in the member's plate and wires the red decide button to
 * report whether the permanent-kick toggle is on.
 */
using System;

using Cute;

using UnityEngine;

namespace Wizard
{
	public class GatheringKickConfirm : MonoBehaviour
	{
		[SerializeField] private UIToggle _toggleEternal;

		[SerializeField] private UserPlateBase _userPlate;

		/// <summary>
		/// キック確定アクション (パラメータ : 永久キックするかどうか)
		/// </summary>
		private Action<bool> OnKickDecide;

		/// <summary>
		/// True until the first onChange call; that first call plays no sound, and later ones play
		/// the check on or off sound matching the toggle's new value.
		/// </summary>
		private bool _toggleClickFirst = true;

		public static void Create(
			GameObject prefab,
			GatheringUserInfo userInfo,
			Action<bool> onKickDecide)
		{
			var confirm = Instantiate(prefab).GetComponent<GatheringKickConfirm>();
			var dialog = UIManager.GetInstance().CreateDialogClose(false);
			confirm.Initialize(dialog, userInfo, onKickDecide);
		}


		private void Initialize(DialogBase dialog, GatheringUserInfo userInfo, Action<bool> onKickDecide)
		{
			OnKickDecide = onKickDecide;

			var systemText = Data.SystemText;
			var title = systemText.Get("Gathering_Member_0012");
			var text = systemText.Get("Gathering_Member_0005");

			dialog.SetTitleLabel(title);
			dialog.SetButtonText(text);
			dialog.SetObj(gameObject);
			dialog.SetSize(DialogBase.Size.S);
			dialog.SetButtonLayout(DialogBase.ButtonLayout.RedBtn_CancelBtn);

			_userPlate.InitializeSimplePlate(userInfo);

			dialog.onPushButton1 = () =>
			{
				// Reads the toggle at the moment of the press, so the last state the user chose is
				// what gets passed on.
				OnKickDecide?.Invoke(_toggleEternal.value);
			};

			_toggleEternal.onChange.Add(new EventDelegate(() =>
			{
				OnClickToggle();
			}));
		}

		private void OnClickToggle()
		{
			// MEMO : 初回起動時のみ呼ばれるのを防ぐ
			if (!this._toggleClickFirst)
			{
				GameMgr.GetIns().GetSoundMgr().PlaySe(_toggleEternal.value ? Se.TYPE.SYS_CHECK_ON : Se.TYPE.SYS_CHECK_OFF);
			}
			this._toggleClickFirst = false;
		}
	}
}
