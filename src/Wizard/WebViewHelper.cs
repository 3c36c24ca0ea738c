using System;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// Opens the game's web pages (terms, help, notices, banners). A page shows in a dialog with
	/// its address and a button that hands it to the device's browser.
	/// </summary>
	public class WebViewHelper
	{
		public enum WebViewType
		{
			NONE,
			Unknown,
			SimpleBrowser,
			INFO,
			HELP,
			TOS,
			PRIVACY_POLICY,
			COPYRIGHT,
			LEGALTEXT,
			FUND_SETTLEMENT,
			SEALED_GACHARATE,
			KOR_AUTHORITY,
		}

		public enum UrlType
		{
			FACEBOOK,
			RECOMMENDED_DEVICE,
		}

		private DialogBase _webViewDialog;
		private bool _isDestroyed = true;

		public bool IsOpenWebViewDialog()
		{
			return _webViewDialog != null && _webViewDialog.IsOpen();
		}

		public bool IsWebViewDestroyed()
		{
			return _isDestroyed;
		}

		public void SetWebViewDialog(DialogBase dialog)
		{
			_webViewDialog = dialog;
			_isDestroyed = dialog == null;
		}

		/// <summary>
		/// The system text id of the page's title.
		/// </summary>
		public string GetWebViewDialogTitleId(WebViewType type)
		{
			switch (type)
			{
				case WebViewType.INFO: return "Common_0036";
				case WebViewType.HELP: return "OtherTop_0010";
				case WebViewType.TOS: return "OtherTop_0011";
				case WebViewType.PRIVACY_POLICY: return "OtherTop_0012";
				case WebViewType.COPYRIGHT: return "OtherTop_0013";
				case WebViewType.LEGALTEXT: return "OtherTop_0014";
				case WebViewType.FUND_SETTLEMENT: return "OtherTop_0015";
				default: return "Common_0036";
			}
		}

		/// <summary>
		/// The address of the page of that kind.
		/// </summary>
		public string GetUrl(WebViewType type)
		{
			switch (type)
			{
				case WebViewType.INFO: return Cute.CustomPreference.GetInformationUrl();
				case WebViewType.NONE:
				case WebViewType.Unknown:
				case WebViewType.SimpleBrowser:
					return string.Empty;
				default: return Data.SystemText.Get("URL_" + type.ToString());
			}
		}

		/// <summary>
		/// Shows the page of the type; onPushButton1 and onPushButton2 answer the dialog's buttons
		/// (an agreement's agree and cancel) when given.
		/// </summary>
		public DialogBase OpenWebView(WebViewType type, Action<DialogBase> onOpen = null, Action onClose = null, Action onPushButton1 = null, Action onPushButton2 = null)
		{
			DialogBase dialog = OpenWebViewZenvalor(GetUrl(type), Data.SystemText.Get(GetWebViewDialogTitleId(type)), onOpen, onClose);
			dialog.SetButtonDelegate(onPushButton1, onPushButton2);
			return dialog;
		}

		/// <summary>
		/// Shows the page at url under title; onOpen gets the dialog, onClose runs once it closes.
		/// onMessage takes the messages the page posts ("ex_url:..." and the like); the page is shown
		/// as its address here, so none come. webViewType names the kind of browser asked for.
		/// </summary>
		public DialogBase OpenWebViewZenvalor(string url, string title = "", Action<DialogBase> onOpen = null, Action onClose = null, int depth = 0, Action<string> onMessage = null, WebViewType webViewType = WebViewType.NONE)
		{
			CloseWebViewDialog(false);
			DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
			dialog.SetSize(DialogBase.Size.L);
			dialog.SetTitleLabel(title);
			dialog.SetText(url, false);
			if (depth > 0)
			{
				dialog.SetPanelDepth(depth);
			}
			dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
			dialog.SetButtonText(Data.SystemText.Get("Common_0009"), Data.SystemText.Get("Common_0008"), null, null);
			dialog.SetButtonDelegate(() => OpenUrl(url), null, null, null, null);
			dialog.OnClose += () =>
			{
				_webViewDialog = null;
				_isDestroyed = true;
				if (onClose != null)
				{
					onClose();
				}
			};
			SetWebViewDialog(dialog);
			if (onOpen != null)
			{
				onOpen(dialog);
			}
			return dialog;
		}

		public DialogBase OpenUniWebView(string url, string title = "", Action onClose = null)
		{
			return OpenWebViewZenvalor(url, title, null, onClose);
		}

		public DialogBase OpenWebViewDirectly(string url, bool isShowTitle)
		{
			return OpenWebViewZenvalor(url, isShowTitle ? Data.SystemText.Get("Common_0036") : string.Empty);
		}

		public DialogBase OpenWebviewWithPageId(string url, bool isShowTitle)
		{
			return OpenWebViewDirectly(url, isShowTitle);
		}

		public DialogBase OpenAnnounceWebView(string url)
		{
			return OpenWebViewZenvalor(url, Data.SystemText.Get("Common_0036"));
		}

		/// <summary>
		/// Opens the address with the device's browser.
		/// </summary>
		public void OpenUrl(string url)
		{
			if (!string.IsNullOrEmpty(url))
			{
				Application.OpenURL(url);
			}
		}

		/// <summary>
		/// Runs onReady once no page is showing.
		/// </summary>
		public void PrepareOpenUrl(Action onReady)
		{
			CloseWebViewDialog(false);
			if (onReady != null)
			{
				onReady();
			}
		}

		public void CreateOpenURLWindow(UrlType type)
		{
			string url = type == UrlType.FACEBOOK ? Data.SystemText.Get("URL_FACEBOOK") : Data.SystemText.Get("URL_RECOMMENDED_DEVICE");
			OpenWebViewZenvalor(url, string.Empty);
		}

		/// <summary>
		/// Closes the page showing; with isSoon without its closing animation.
		/// </summary>
		public void CloseWebViewDialog(bool isSoon)
		{
			if (_webViewDialog == null)
			{
				return;
			}
			DialogBase dialog = _webViewDialog;
			_webViewDialog = null;
			if (isSoon)
			{
				dialog.CloseSoon();
			}
			else
			{
				dialog.CloseWithoutSelect();
			}
		}

		public void DestroyWebView()
		{
			CloseWebViewDialog(true);
			_isDestroyed = true;
		}
	}
}
