/*
 * Shows a highlight box sized by the step data, with a text frame placed on one side of it and
 * offset by the step's position. Steps with emerce_type 1 or 5 finish on a tap of either button;
 * types 0 and 4 finish after delay_time; other types arm neither. Finishing hides the box, runs
 * the callback and sets the finished flag.
 */
using UnityEngine;
using System;
using Wizard;

namespace Tutorial
{
    public class NtTutorialHighLight : NtToturialRootItem
    {
        [SerializeField] UISprite mHightLight;
        [SerializeField] GameObject mFrame;
        [SerializeField] UISprite mBg;
        [SerializeField] UILabel mLabel;
        [SerializeField] UIPanel mPanel;
        [SerializeField] UIButton mButton;
        [SerializeField] UIButton mTipsButton;
        ZenvalorTutorialData mData;
        bool mIsDirty;
        float mAccumulateTime = 0;
        Action mCallBack;
        /// <summary>
        /// Starts as Bottom. UpdateByDir runs again after any change to text, size or direction, so
        /// the frame follows the current highlight size.
        /// </summary>
        NtFrameDirectionType mDirection = NtFrameDirectionType.Bottom;
        void Awake()
        {
           UpdateByDir();
        }
        
        public void SetText(string text)
        {
            mLabel.text = text;
            UpdateByDir();
        }
        
        /// <summary>
        /// The offset is added to the current local position, so the box must be placed before this
        /// call, and a second call offsets it again. For example, (100, 50) with posX 20 and posY
        /// -10 becomes (120, 40).
        /// </summary>
        public void SetData(ZenvalorTutorialData data)
        {
           this.mData = data;
           SetText(mData.desc);
           SetHighLightSize(data.HighLightWidth,data.HighLightHeight);
           Vector3 tempPos = this.transform.localPosition;
           this.transform.localPosition = new Vector3(tempPos.x + mData.posX,tempPos.y + mData.posY,tempPos.z);
		   SetFinished (false);
           if(mData.emerce_type == 1 || mData.emerce_type == 5)
           {
               // EventDelegate.Set replaces earlier click handlers, so calling SetData again does
               // not stack finish calls.
               EventDelegate.Set(mButton.onClick, delegate()
               {
                   this.OnFinihsed();
               });
               EventDelegate.Set(mTipsButton.onClick, delegate()
               {
                   this.OnFinihsed();
               }); 
           }
           else if(mData.emerce_type == 0 || mData.emerce_type == 4)
           {
               this.mIsDirty = true;
               mAccumulateTime = 0f;
           }
        }
        
        /// <summary>
        /// A width or height of zero becomes 1 with a warning; other values, including negative
        /// ones, pass unchanged.
        /// </summary>
        public void SetHighLightSize(int w,int h)
        {
            if(w == 0)
            {
                UnityEngine.Debug.LogWarning("Error Tutorial SetHighLightSize w is 0");
                w = 1;
            }
            if(h == 0)
            {
                UnityEngine.Debug.LogWarning("Error Tutorial SetHighLightSize h is 0");
                h = 1;
            }
            this.mHightLight.width = w;
            this.mHightLight.height = h;
            UpdateByDir();
        }
        
        public void SetDirection(NtFrameDirectionType dir)
        {
            this.mDirection = dir;
            UpdateByDir();
        }
        
        /// <summary>
        /// Vertical frames sit 45 beyond half the highlight height, and horizontal frames sit half
        /// the background width plus half the highlight width plus 30 away. For example, a
        /// highlight of height 100 puts a Bottom frame at y = -95. A 200-wide background with a
        /// 100-wide highlight puts the frame at x = ±180. Halves use integer division.
        /// </summary>
        private void UpdateByDir()
        {
            switch(this.mDirection)
            {
                case NtFrameDirectionType.Bottom:
                    this.mFrame.transform.localPosition = new Vector3(0,-mHightLight.height/2 - 45,0);
                    break;
                case NtFrameDirectionType.Top:
                    this.mFrame.transform.localPosition = new Vector3(0,mHightLight.height/2 + 45,0);
                    break;
                case NtFrameDirectionType.Left:
                    this.mFrame.transform.localPosition = new Vector3(-mBg.width/2 - mHightLight.width/2 - 30,0,0);
                    break;
                case NtFrameDirectionType.Right:
                    this.mFrame.transform.localPosition = new Vector3(mHightLight.width/2 + mBg.width/2 + 30,0,0);
                    break;
            }
        }
        
        /// <summary>
        /// The timer fires once, because OnFinihsed clears mIsDirty.
        /// </summary>
        private void Update()
        {
            if(mIsDirty && mData != null)
            {
                mAccumulateTime += Time.deltaTime;
                if(mAccumulateTime >= mData.delay_time)
                {   
                    OnFinihsed();
                }
            }
        }
        
        /// <summary>
        /// Hides before the callback, and the callback runs before the finished flag is set, so
        /// isFinised still returns false inside it.
        /// </summary>
        private void OnFinihsed()
        {
            this.Show(false);
            this.mIsDirty = false;
            if(this.mCallBack != null)
            {
                this.mCallBack();    
            }
            SetFinished(true);
        }
        public void SetCallBack(Action callback)
        {
            this.mCallBack = callback;
        }
    }
}
