/*
 * Share panel that offers the ranking-share channels as buttons and starts the chosen share once
 * the owning dialog has closed. Awake wires each button, shows each one only when its open flag
 * allows, and lays out the grid again. Clicking a channel passes a callback to the dialog set by
 * SetBaseDialog and closes that dialog. The share itself goes to the params' manual handler when
 * one is set, otherwise to NgShareMgr. OnEnable and OnDisable keep NgShareMgr.isOpenShareDialog in
 * step with whether the panel is active.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Zenvalor
{
    public class NtRankingShareDialog : MonoBehaviour
    {
        [SerializeField]
        UIButton mBtnWeiXinFriend;
        [SerializeField]
        UIButton mBtnWeiXinCircle;
        [SerializeField]
        UIButton mBtnWeibo;
        [SerializeField]
        UIButton mBtnShadowVerse;

        [SerializeField]
        UIButton mBtnShareToFriend;

        [SerializeField]
        UIGrid m_Grid;

        private DialogBase m_curDialog;
        private NgShareParams mCurParams;
        private ShareConst.ShareChannel curType;

        private void Awake()
        {
            // Kept inactive while the buttons are set up and the grid is repositioned, then shown
            // at the end of Awake.
            gameObject.SetActive(false);
            EventDelegate.Set(mBtnWeiXinFriend.onClick, OnClickWeiXinFriend);
            EventDelegate.Set(mBtnWeiXinCircle.onClick, OnClickWeiXinCircle);
            EventDelegate.Set(mBtnWeibo.onClick, OnClickWeibo);
            EventDelegate.Set(mBtnShadowVerse.onClick, OnClickQQ);
            EventDelegate.Set(mBtnShareToFriend.onClick, OnClickShareToFriend);

            MonoUtils.SetActive(mBtnWeiXinFriend, OpenFlagMgr.IsEnabled(OpenFlagType.WEIXIN_SHARE_BUTTON));
            MonoUtils.SetActive(mBtnWeiXinCircle, OpenFlagMgr.IsEnabled(OpenFlagType.WEIXIN_SHARE_BUTTON));
            // Reads mCurParams, so SetShareParams has to run before the object first wakes for
            // isNeedToFriendBtn to take effect.
            MonoUtils.SetActive(mBtnShareToFriend, OpenFlagMgr.IsEnabled(OpenFlagType.FRIEND_MSG_CARD_SHARE_FLAG) && mCurParams.isNeedToFriendBtn);
            MonoUtils.SetActive(mBtnWeibo, OpenFlagMgr.IsEnabled(OpenFlagType.WEIBO_SHARE_BUTTON));

            List<GameObject> objs = new List<GameObject>();
            objs.Add(mBtnWeiXinFriend.gameObject);
            objs.Add(mBtnWeiXinCircle.gameObject);
            objs.Add(mBtnWeibo.gameObject);
            objs.Add(mBtnShadowVerse.gameObject);
            objs.Add(mBtnShareToFriend.gameObject);
            // All five buttons get the atlas, whichever of them are hidden.
            UIManager.GetInstance().AttachAtlas(objs, true);
            // This button, wired to the QQ channel, is hidden whatever the flags say.
            mBtnShadowVerse.gameObject.SetActive(false);

            m_Grid.Reposition();
            gameObject.SetActive(true);
        }

        private void OnClickWeiXinFriend()
        {
            System.Action callback = () =>
            {
                StartToShare(ShareConst.ShareChannel.NT_SHARE_TYPE_WEIXIN_FRIEND);
            };
            OnClose(callback);
        }

        //***************************
        //* 设置参数
        //***************************
        public void SetShareParams(NgShareParams shareParams)
        {
            // Read in Awake and again by every share.
            mCurParams = shareParams;
        }
        //***************************


        private void OnClickWeiXinCircle()
        {
            System.Action callback = () =>
            {
                StartToShare(ShareConst.ShareChannel.NT_SHARE_TYPE_WEIXIN_TIMELINE);
            };
            OnClose(callback);
        }

        private void OnClickWeibo()
        {
            System.Action callback = () =>
            {
                StartToShare(ShareConst.ShareChannel.NT_SHARE_TYPE_WEIBO);
            };
            OnClose(callback);
        }


        private void OnClickQQ()
        {
            System.Action callback = () =>
            {
                StartToShare(ShareConst.ShareChannel.NT_SHARE_TYPE_QQ);
            };
            OnClose(callback);
        }

        private void OnClickShareToFriend()
        {
            System.Action callback = () =>
            {
                StartToShare(ShareConst.ShareChannel.NT_SHARE_TYPE_TOFRIEND);
            };
            OnClose(callback);
        }
        /// <summary>
        /// A manual handler set on the params takes over the whole share, and NgShareMgr is
        /// skipped.
        /// </summary>
        private void StartToShare(ShareConst.ShareChannel type)
        {
            if (mCurParams.mOnManualShareing != null)
            {
                mCurParams.mOnManualShareing.Invoke(type);
                return;
            }
            NgShareMgr.getInstance().StartToShare(type, mCurParams, 0.5f);
        }

        public void SetDepth(int depth)
        {
            UIPanel panel = transform.GetComponent<UIPanel>();
            if (panel != null)
            {
                // One above the given depth, so this NGUI panel draws over the one at that depth.
                panel.depth = depth + 1;
            }
        }

        public void SetBaseDialog(DialogBase db)
        {
            m_curDialog = db;
        }

        /// <summary>
        /// With no base dialog set, nothing happens: neither the close nor the share.
        /// </summary>
        private void OnClose(System.Action callback = null)
        {
            if (m_curDialog != null)
            {
                m_curDialog.OnClose = callback;
                m_curDialog.Close();
            }
        }

        private void OnEnable()
        {
            NgShareMgr.getInstance().isOpenShareDialog = true;
        }

        private void OnDisable()
        {
            if (m_curDialog != null)
            {
                // Clears the share callback left on the dialog, along with the shared open flag
                // below.
                m_curDialog.OnClose = null;
            }
            NgShareMgr.getInstance().isOpenShareDialog = false;
        }
    }
}
