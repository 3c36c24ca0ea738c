/*
 * Shows an openable stamp palette. Init stores the stamp ids and callbacks, wires the toggle
 * button, and builds a fixed pool of eight texture objects. UIWrapMuchContent recycles that pool
 * across the whole stamp list. Items are filled only while the palette is open. Each time the
 * palette opens, the scroll is reset so the visible items are filled again. Tapping an item plays
 * a sound and passes its stamp id to the click callback.
 */
using System;
using System.Collections.Generic;
using Cute;
using UnityEngine;

namespace Wizard
{
    using static Cute.Toolbox;
    public class ChatSendStampUI : MonoBehaviour
    {
        /// <summary>
        /// Number of pooled texture objects that the wrap content recycles, whatever the number of
        /// stamps.
        /// </summary>
        private const int SCROLL_OBJECT_NUM = 8;

        [SerializeField]
        private UIButton    _buttonShowStampList;
        [SerializeField]
        private ChatOpenCloseAnimation _uiOpenCloseAnimation;
        [SerializeField]
        private UITexture   _stampObjOrigin;
        [SerializeField]
        protected UIScrollView _scrollView;
        [SerializeField]
        private UIWrapMuchContent _wrapContent;
        [SerializeField]
        private WrapContentsScrollBarSizeByDirection _wrapContentsScrollBarSize;
        
        private Action<ChatOpenCloseAnimation> _onCloseStampListUI;
        private Action<int>                 _OnClickStamp;
        /// <summary>
        /// The pool is filled by SetupScrollView, and Update indexes it up to SCROLL_OBJECT_NUM.
        /// </summary>
        private List<UITexture>             _listStampUITexture = new List<UITexture>(SCROLL_OBJECT_NUM);
        private List<int>                   _stampList;

        public bool IsOpen
        {
            get
            {
                return _uiOpenCloseAnimation.IsOpen;
            }
        }

        public void Init(
            Action<int> onClickStamp,
            Action<ChatOpenCloseAnimation> onOpenStampListUI, 
            Action<ChatOpenCloseAnimation> onCloseStampListUI,
            List<int> stampList)
        {
            _stampList = stampList;
            _onCloseStampListUI = onCloseStampListUI;
            _OnClickStamp = onClickStamp;
            // The palette starts closed.
            _uiOpenCloseAnimation.Init(false);
            _buttonShowStampList.onClick.Clear();
            _buttonShowStampList.onClick.Add(new EventDelegate(() =>
            {
                // The state is toggled first, so IsOpen below reflects the new state.
                _uiOpenCloseAnimation.ToggleStateAndStartAnimation();

                if (_uiOpenCloseAnimation.IsOpen)
                {
                    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TOGGLE_ON);
                    // The scroll is reset on opening because OnInitializeItem skips filling while
                    // closed.
                    ResetStampListScroll();
                    onOpenStampListUI.Call(_uiOpenCloseAnimation);
                }
                else
                {
                    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TOGGLE_OFF);
                    _onCloseStampListUI.Call(_uiOpenCloseAnimation);
                }
            }));

            CreateStampList();
        }

        /// <summary>
        /// Does nothing when already closed. Otherwise it starts the close animation and notifies
        /// the close callback right away, without waiting for the animation to end.
        /// </summary>
        public void CloseStampList(Action onAnimationEndCallBack = null)
        {
            if (!IsOpen)
            {
                return;
            }
            _uiOpenCloseAnimation.StartCloseAnimation(onAnimationEndCallBack);
            _onCloseStampListUI.Call(_uiOpenCloseAnimation);
        }

        private void Update()
        {
            // While opening, each pooled texture is marked changed every frame, so NGUI redraws it
            // during the animation.
            if (_uiOpenCloseAnimation.State == ChatOpenCloseAnimation.eState.OPENING)
            {
                for (int i = 0; i < SCROLL_OBJECT_NUM; i++)
                {
                    _listStampUITexture[i].MarkAsChanged();
                }
            }
        }

        private void CreateStampList()
        {
            SetupScrollView();
        }


        /// <summary>
        /// スクロールビューのセットアップを行います.
        /// </summary>
        private void SetupScrollView()
        {
            // The pool is emptied before the SCROLL_OBJECT_NUM clones are added.
            _listStampUITexture.Clear();

            for (int i = 0; i < SCROLL_OBJECT_NUM; i++)
            {
                UITexture stampUITexture = NGUITools.AddChild(_wrapContent.gameObject, _stampObjOrigin.gameObject).GetComponent<UITexture>();
                _listStampUITexture.Add(stampUITexture);
            }
            // The template is hidden after cloning, so only the clones show.
            _stampObjOrigin.gameObject.SetActive(false);

            _wrapContent.onInitializeItem = OnInitializeItem;
            _wrapContent.minIndex = 0;
            // Indices cover the whole stamp list. An empty list gives a maxIndex of -1.
            _wrapContent.maxIndex = _stampList.Count - 1;
            ResetStampListScroll();
        }

        private void OnInitializeItem(GameObject go, int wrapIndex, int realIndex)
        {
            if (!_uiOpenCloseAnimation.IsOpen)
            {
                // 開いていないときはリスト作成をやめる.
                // (アニメーション完了時に再度ResetStampListScrollが呼ばれて再描画されるので不整合はない.)
                return;
            }

            go.SetActive(true);
            // realIndex is the position in _stampList, while wrapIndex is the slot in the pool.
            int id = _stampList[realIndex];
            // The stamp texture is loaded by its id as the asset path key.
            Texture stampTex = ResourcesManager.LoadObject(ResourcesManager.GetAssetTypePath(id.ToString(), ResourcesManager.AssetLoadPathType.Stamp, true), true) as Texture;
            go.GetComponent<UITexture>().mainTexture = stampTex;
            // onClick is assigned, not added, so a recycled object only reports the stamp it
            // currently shows.
            UIEventListener.Get(go).onClick = (g) =>
            {
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
                _OnClickStamp(id);
            };
        }

        /// <summary>
        /// The order matters: sort the children, reset the position, wrap them so OnInitializeItem
        /// runs, then update the scrollbar size for the new content.
        /// </summary>
        private void ResetStampListScroll()
        {
            _wrapContent.SortBasedOnScrollMovement();
            _scrollView.ResetPosition();
            _wrapContent.WrapContent();
            _wrapContentsScrollBarSize.ContentUpdate();
        }
    }
}
