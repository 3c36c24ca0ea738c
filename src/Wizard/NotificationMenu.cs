using Zenvalor;
using UnityEngine;

namespace Wizard
{
    public class NotificationMenu : UIBase
    {
        [SerializeField]
        private GameObject _ratingPrefab = null;
        [SerializeField]
        private GameObject _ratingButton = null;

        private void Awake()
        {
            // The rating button starts hidden, and _ratingButton must be assigned in the inspector
            // for Awake to run.
            _ratingButton.SetActive(false);
        }

        public void OnBtnTOS()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            UIManager.GetInstance().WebViewHelper.OpenWebView(WebViewHelper.WebViewType.TOS);
        }

        public void OnBtnCopyright()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            UIManager.GetInstance().WebViewHelper.OpenWebView(WebViewHelper.WebViewType.COPYRIGHT);
        }

        public void OnBtnPrivacyPolicy()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            UIManager.GetInstance().WebViewHelper.OpenWebView(WebViewHelper.WebViewType.PRIVACY_POLICY);
        }

        public void OnBtnRating()
        {
        }
    }
}
