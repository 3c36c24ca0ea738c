/*
 * Text panel with an arrow on one of its edges. The arrow's position comes from the background
 * size and its rotation from the chosen side. SetData places the panel with a screen-shape offset
 * and arms either the button or a timer. It also raises the sorting order for spell steps.
 * Finishing hides the panel, runs the callback and sets the finished flag. A disable that comes
 * while the object itself is still active also finishes the step.
 */
using UnityEngine;
using System;
using Wizard;

namespace Tutorial
{
    public class NtTutorialPanelArrow : NtToturialRootItem
    {
        /// <summary>
        /// Numbered 1 to 12. Awake applies the default, Right, once.
        /// </summary>
        public enum ArrwoDirection
        {
            Right = 1,
            Top = 2,
            Left = 3,
            Bottom = 4,
            Right_Top = 5,
            Right_Bottom = 6,
            Top_Right = 7,
            Top_Left = 8,
            Left_Top = 9,
            Left_Bottom = 10,
            Bottom_Right = 11,
            Bottom_Left = 12,
        }
        [SerializeField] GameObject mArrow;
        [SerializeField] UISprite mBg;
        [SerializeField] UILabel mLabel;
        [SerializeField] UIPanel mPanel;
        [SerializeField] UIButton mButton;
        ZenvalorTutorialData mData;
        bool mIsDirty;
        float mAccumulateTime = 0;
        Action mCallBack;
        ArrwoDirection mArrowDir = ArrwoDirection.Right;
        void Awake()
        {
           this.SetArrowDir(mArrowDir);
        }
        
        /// <summary>
        /// The position uses mBg's size at call time, so call this again after resizing the
        /// background. For a 400×200 background: Right gives (175, 0); Right_Top gives (175, 50);
        /// Left gives (-205, 0) at -180°; Top gives (0, 90) at 90°; Bottom_Left gives (-100, -90)
        /// at -90°.
        /// </summary>
        public void SetArrowDir(ArrwoDirection dir)
        {
            this.mArrowDir = dir;
            switch(this.mArrowDir)
            {
                case ArrwoDirection.Right:
                this.mArrow.transform.localPosition = new Vector3(mBg.width/2 - 25 ,0,0);
                this.mArrow.transform.localEulerAngles = new Vector3(0,0,0);
                break;
                case ArrwoDirection.Right_Top:
                this.mArrow.transform.localPosition = new Vector3(mBg.width/2 - 25 ,mBg.height / 4 ,0);
                this.mArrow.transform.localEulerAngles = new Vector3(0,0,0);
                break;
                case ArrwoDirection.Right_Bottom:
                this.mArrow.transform.localPosition = new Vector3(mBg.width/2 - 25 ,-mBg.height / 4,0);
                this.mArrow.transform.localEulerAngles = new Vector3(0,0,0);
                break;
                
                case ArrwoDirection.Left:
                this.mArrow.transform.localPosition = new Vector3(-mBg.width/2 - 5 ,0,0);
                this.mArrow.transform.localEulerAngles = new Vector3(0,0,-180);
                break;
                case ArrwoDirection.Left_Top:
                this.mArrow.transform.localPosition = new Vector3(-mBg.width/2 - 5, mBg.height / 4,0);
                this.mArrow.transform.localEulerAngles = new Vector3(0,0,-180);
                break;
                case ArrwoDirection.Left_Bottom:
                this.mArrow.transform.localPosition = new Vector3(-mBg.width/2 - 5, - mBg.height / 4,0);
                this.mArrow.transform.localEulerAngles = new Vector3(0,0,-180);
                break;

                case ArrwoDirection.Top:
                this.mArrow.transform.localPosition = new Vector3(0,mBg.height/2 - 10,0);
                this.mArrow.transform.localEulerAngles = new Vector3(0,0,90);
                break;
                case ArrwoDirection.Top_Right:
                this.mArrow.transform.localPosition = new Vector3(mBg.width/ 4,mBg.height/2 - 10,0);
                this.mArrow.transform.localEulerAngles = new Vector3(0,0,90);
                break;
                case ArrwoDirection.Top_Left:
                this.mArrow.transform.localPosition = new Vector3(- mBg.width /4 ,mBg.height/2 - 10,0);
                this.mArrow.transform.localEulerAngles = new Vector3(0,0,90);
                break;

                case ArrwoDirection.Bottom:
                this.mArrow.transform.localPosition = new Vector3(0,-mBg.height/2+10,0);
                this.mArrow.transform.localEulerAngles = new Vector3(0,0,-90);
                break;
                case ArrwoDirection.Bottom_Right:
                this.mArrow.transform.localPosition = new Vector3(mBg.width /4,- mBg.height/2+10,0);
                this.mArrow.transform.localEulerAngles = new Vector3(0,0,-90);
                break;
                case ArrwoDirection.Bottom_Left:
                this.mArrow.transform.localPosition = new Vector3(- mBg.width /4,- mBg.height/2+10,0);
                this.mArrow.transform.localEulerAngles = new Vector3(0,0,-90);
                break;
            }
        }
        
        /// <summary>
        /// The screen-shape offset is added to the current local position, so calling this twice
        /// moves the panel twice.
        /// </summary>
        public void SetData(ZenvalorTutorialData data)
        {
           this.mData = data;
           SetText(mData.desc);
           Vector3 tempPos = this.transform.localPosition;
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

		   SetFinished (false);
           // Tap steps listen only on mButton, and Set replaces earlier handlers. Types 0 and 4
           // use the timer; other types arm neither, and then only a disable finishes the step.
           if(mData.emerce_type == 1 || mData.emerce_type == 5)
           {
               EventDelegate.Set(mButton.onClick, delegate()
               {
                   this.OnFinihsed();
               });
           }
           else if(mData.emerce_type == 0 || mData.emerce_type == 4)
           {
               this.mIsDirty = true;
               mAccumulateTime = 0f;
           }
           // Spell steps set sortingOrder to 3 on this object's own UIPanel; without a panel
           // nothing changes.
           if(data.IsThisSpell()) 
           {
               UIPanel panel = this.transform.GetComponent<UIPanel>();
               if(panel != null)
               {
                   panel.sortingOrder = 3;
               }
           }
        }
        
        /// <summary>
        /// Fires once, because OnFinihsed clears mIsDirty.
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
        /// Runs once for a timer or tap: the hide inside it does not run it again through OnDisable.
        /// </summary>
        private void OnFinihsed()
        {
            this.Show(false);
            this.mIsDirty = false;
            // Runs after the hide and before the finished flag is set.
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
        
        public void SetText(string text)
        {
            mLabel.text = text;
        }

        /// <summary>
        /// Disabled with its parent or destroyed, the panel finishes its step; hidden by its own
        /// Show(false), as OnFinihsed and the step's clearing do, it does not run OnFinihsed again.
        /// </summary>
        private void OnDisable()
        {
            if(this.gameObject.activeSelf)
            {
                this.OnFinihsed();
            }
        }
    }
}
