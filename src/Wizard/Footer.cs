using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// 画面下部のメニュー (the footer)
	/// One button a page of my page; a tap shows that page, going back to my page first from any
	/// other screen. Badges on the buttons tell of what waits on a page.
	/// </summary>
	public class Footer : MonoBehaviour
	{
		/// <summary>
		/// The buttons, in MyPageMenu's page order.
		/// </summary>
		public enum Kind
		{
			Home = MyPageMenu.HOME_INDEX,
			Story = MyPageMenu.STORY_INDEX,
			Battle = MyPageMenu.BATTLE_INDEX,
			Arena = MyPageMenu.ARENA_INDEX,
			Card = MyPageMenu.DECK_INDEX,
			Shop = MyPageMenu.SHOP_INDEX,
			Other = MyPageMenu.OTHER_INDEX,
		}

		private static readonly Color DISABLE_COLOR = new Color(0.5f, 0.5f, 0.5f, 1f);

		public GameObject _footerMenuObj;
		public UIButton[] _underButtons;
		public UILabel[] UnderButtonLabels;
		/// <summary>The mark over the current page's button.</summary>
		public GameObject[] _currentMarks;
		public GameObject _storyBadge;
		public GameObject _arenaBadge;
		public GameObject _shopBadge;
		public GameObject _otherBadge;
		public GameObject _inviteIcon;
		public GameObject _soloPlayIcon;

		public int CurrentIndex { get; private set; }

		private void Awake()
		{
			if (_underButtons == null)
			{
				return;
			}
			for (int i = 0; i < _underButtons.Length; i++)
			{
				int index = i;
				EventDelegate.Set(_underButtons[i].onClick, () => OnClickButton(index));
			}
		}

		/// <summary>
		/// Shows the page: on my page by changing its menu, elsewhere by going to my page.
		/// </summary>
		private void OnClickButton(int index)
		{
			UIManager uiManager = UIManager.GetInstance();
			if (uiManager.IsCurrentScene(UIManager.ViewScene.MyPage) && MyPageMenu.Instance != null)
			{
				if (index == CurrentIndex)
				{
					return;
				}
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
				MyPageMenu.Instance.ChangeMenu(index);
				return;
			}
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
			param.MyPageMenuIndex = index;
			UIBase current = uiManager.GetUiBaseOfCurrentScene();
			System.Action go = () => uiManager.ChangeViewScene(UIManager.ViewScene.MyPage, param);
			if (current != null && !current.IsGetOutOfScene(go))
			{
				return;
			}
			go();
		}

		public void ShowFooterMenu(bool isShow)
		{
			if (_footerMenuObj != null)
			{
				_footerMenuObj.SetActive(isShow);
			}
		}

		public void UpdateCurrentIndex(int index)
		{
			CurrentIndex = index;
			if (_currentMarks == null)
			{
				return;
			}
			for (int i = 0; i < _currentMarks.Length; i++)
			{
				if (_currentMarks[i] != null)
				{
					_currentMarks[i].SetActive(i == index);
				}
			}
		}

		public void SetButtonEnable(int index, bool enable)
		{
			if (_underButtons != null && index >= 0 && index < _underButtons.Length)
			{
				_underButtons[index].isEnabled = enable;
			}
		}

		/// <summary>
		/// Enables or disables the button, greying its label while disabled.
		/// </summary>
		public void SetButtonEnableColorChange(int index, bool enable)
		{
			SetButtonEnable(index, enable);
			if (UnderButtonLabels != null && index >= 0 && index < UnderButtonLabels.Length && UnderButtonLabels[index] != null)
			{
				UnderButtonLabels[index].color = enable ? Color.white : DISABLE_COLOR;
			}
		}

		public void SetAllButtonEnableColorChange(bool enable)
		{
			if (_underButtons == null)
			{
				return;
			}
			for (int i = 0; i < _underButtons.Length; i++)
			{
				SetButtonEnableColorChange(i, enable);
			}
		}

		public void InviteIconDisp(bool isShow)
		{
			SetActive(_inviteIcon, isShow);
		}

		public void SoloPlayIconDisp(bool isShow)
		{
			SetActive(_soloPlayIcon, isShow);
		}

		public void UpdateSoloPlayBadgeIcon()
		{
			SetActive(_storyBadge, Data.MyPage.data != null && Data.MyPage.data.StoryNotification.IsDisplayBadge);
		}

		/// <summary>
		/// Hides the story badge while the story's first guide is still to be shown.
		/// </summary>
		public void TurnOffStoryBadgeIcon(bool isTurnOff)
		{
			if (isTurnOff)
			{
				SetActive(_storyBadge, false);
			}
			else
			{
				UpdateSoloPlayBadgeIcon();
			}
		}

		public void UpdateArenaBadgeIcon()
		{
			SetActive(_arenaBadge, Data.ArenaData != null && Data.ArenaData.ColosseumData.IsFreeEntry);
		}

		public void UpdateShopBadgeIcon()
		{
			SetActive(_shopBadge, Data.MyPage.data != null && Data.MyPage.data.ShopNotification.IsDisplayBadge);
		}

		public void SetShopBadgeIconVisible(bool isShow)
		{
			SetActive(_shopBadge, isShow);
		}

		public void UpdateOtherBadgeIcon()
		{
			SetActive(_otherBadge, Data.MyPage.data != null && Data.MyPage.data.ReceiveFriendMailCount + Data.MyPage.data.ReceiveFriendApplyCount > 0);
		}

		private static void SetActive(GameObject obj, bool active)
		{
			if (obj != null)
			{
				obj.SetActive(active);
			}
		}
	}
}
