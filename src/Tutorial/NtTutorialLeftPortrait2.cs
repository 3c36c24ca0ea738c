/*
 * Shows a step's text in a portrait box moved by an offset chosen for the screen shape. For steps
 * without a cover mask, it hides itself and marks itself finished after delay_time.
 */
using UnityEngine;
using Wizard;

namespace Tutorial
{
    public class NtTutorialLeftPortrait2 : NtToturialRootItem
    {
        [SerializeField] UILabel mLabel;
        [SerializeField] GameObject mRoot;
        ZenvalorTutorialData mData;
        bool mIsDirty;
        float mAccumulateTime = 0f;

        public void SetText(string text)
        {
            mLabel.text = text;
        }

        public void SetData(ZenvalorTutorialData data)
        {
           this.mData = data;
           SetText(mData.desc);
           SetFinished(false);
           Vector3 tempPos = this.transform.localPosition;
           // Checked in order: 4:3, then iPhone X, then 8:5, then the default offsets. The first
           // match wins, and its offset is added to the current local position.
           if(NtTutorialMgr.Instance.Is43ScreenAspect())
           {
               this.transform.localPosition = new Vector3(tempPos.x + mData.pos43X,tempPos.y + mData.pos43Y,tempPos.z);
           }
           else if(UIManager.IsIphoneX)
           {
               this.transform.localPosition = new Vector3(tempPos.x + mData.iPhoneXX,tempPos.y + mData.iPhoneXY,tempPos.z);
           }
           else if(NtTutorialMgr.Instance.Is85ScreenAspect())
           {
               this.transform.localPosition = new Vector3(tempPos.x + mData.pos85X,tempPos.y + mData.pos85Y,tempPos.z);
           }
           else
           {
               this.transform.localPosition = new Vector3(tempPos.x + mData.posX,tempPos.y + mData.posY,tempPos.z);
           }
           // Masked steps never arm the timer, so they stay shown until something else hides them.
           if(data.IsCoverMask == 0)
           {
               this.mIsDirty = true;
           }
           mAccumulateTime = 0f;
        }
        
        /// <summary>
        /// Fires once, because mIsDirty is cleared before hiding.
        /// </summary>
        private void Update()
        {
            if(mIsDirty && mData != null)
            {
                mAccumulateTime += Time.deltaTime;
                if(mAccumulateTime >= mData.delay_time)
                {
                    mIsDirty = false;
                    SetFinished(true);
                    Show(false,true);
                }
            }
        }
    }
}
