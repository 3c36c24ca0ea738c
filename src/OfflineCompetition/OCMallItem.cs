/*
 * A seat cell in the offline-competition hall. It holds the widgets for one seat and its
 * OCMallItemData, forwards button clicks to mClickCallBack with itself as the argument, and turns
 * its selection highlight on or off through setSelected.
 */
using UnityEngine;
using Wizard;
using OfflineCompetition;
using System;

namespace OfflineCompetition
{
    public class OCMallItem : MonoBehaviour
    {
        [SerializeField]
        public UISprite slcSelected;

        [SerializeField]
        public UITexture texHead;

        [SerializeField]
        public UISprite slcImgFlag;

        [SerializeField]
        public UITexture texRank;

        [SerializeField]
        public UILabel txtName;

        [SerializeField]
        public UILabel txtNoOne;

        [SerializeField]
        public UIButton btnClick;

        [SerializeField]
        public BoxCollider mBoxCollinder;

        public OCMallItemData mOCMallItemData;
        public Action<OCMallItem> mClickCallBack;

        public int mId;

        [SerializeField]
        public GameObject ObjHeadBg;

        [SerializeField]
        public GameObject isMyselfObj;

        void Awake()
        {

            EventDelegate.Set(this.btnClick.onClick, this.OnClick);


        }

        private void OnClick()
        {
            // Passing itself lets one shared handler tell which cell was clicked; nothing happens
            // when no callback is set.
            if (mClickCallBack != null)
            {
                mClickCallBack(this);
            }
        }

        public void setSelected(bool value)
        {
            MonoUtils.SetActive(this.slcSelected, value);
        }
    }
}
