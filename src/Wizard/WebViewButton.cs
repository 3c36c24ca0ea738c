/*
 * Opens a web view of the configured type when the button is clicked, after playing the decide
 * sound; NONE disables the button. SEALED_GACHARATE opens the URL from the arena's sealed my-page
 * response under a system-text title, while every other type is opened by its type alone.
 */
using UnityEngine;


namespace Wizard
{
	public class WebViewButton : MonoBehaviour
	{
		[SerializeField]
		private UIButton _button;

		[SerializeField]
		private WebViewHelper.WebViewType _webViewType;
		public WebViewHelper.WebViewType WebViewType
		{
			set
			{
				_webViewType = value;
			}
		}

		private void Awake()
		{
			UIEventListener.Get(_button.gameObject).onClick = OnClickButton;
		}

		private void OnClickButton(GameObject clickedObject)
		{
			if (_webViewType == WebViewHelper.WebViewType.NONE) return;

			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			if (_webViewType == WebViewHelper.WebViewType.SEALED_GACHARATE)
			{
				string title = Data.SystemText.Get(UIManager.GetInstance().WebViewHelper.GetWebViewDialogTitleId(_webViewType));
				UIManager.GetInstance().WebViewHelper.OpenWebViewZenvalor(Data.ArenaData.SealedMyPageResponseData.sealed_rate_url, title, null, null);
			}
			else
			{
				UIManager.GetInstance().WebViewHelper.OpenWebView(_webViewType);
			}
		}
	}
}
