/*
 * Holds the runtime state of one tutorial step: its data, its callbacks, the UI pieces created for
 * it, bound objects, effects and a coroutine. isFinished asks the first UI piece present, or else
 * decides by emerce_type. Clear and InnerClear tear this state down. OnFinished records completion
 * according to IsCoverMask and then reports it to NtTutorialMgr.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Tutorial
{
    public class NtTutorialItemInfo
    {
        public bool mIsImmediatelyShow = false;
        public float mDelayTime = 1;
        /// <summary>
        /// The initializer and both constructors read realtimeSinceStartup, which ignores time
        /// scale, so timed steps count real seconds from construction.
        /// </summary>
        public float mStartTime = Time.realtimeSinceStartup;
        public NtTutorialItemType mDelayType = NtTutorialItemType.None;
        public Action mAction = null;
        public Action mCreateUIAction = null;
        public Wizard.ZenvalorTutorialData mTutorialData = null;
        public NtToturialRootItem mTourialItem = null;
        public bool isStart = false;
        public bool isCreateFinish = false;
        public NtTutorialPanelArrow mPa = null;
        public NtTutorialHighLight mHl = null;
        public NtToturialLeftPortart mLp = null;
        public NtTutorialLeftPortrait2 mLp2 = null;
        public List<Effect> mEffect = null;

        public GameObject mBindingObj = null; // 绑定对象
        public GameObject mBindingParentObj = null;   //绑定对象的父对象

        public NtTutoiralState mTutorialState = NtTutoiralState.None;

        public Coroutine mCoroutine = null;

        /// <summary>
        /// isFinished reads this for emerce_type 1 and 5; nothing in this class sets it.
        /// </summary>
        public bool isClickFinished = false;

        public UIButton mForceLastStepButton = null;

        public NtTutorialItemInfo()
        {
            mStartTime = Time.realtimeSinceStartup;
        }

        /// <summary>
        /// Either callback may be null and is then skipped. The state returns to None after both
        /// have run.
        /// </summary>
        public void Run()
        {
            if (mCreateUIAction != null)
            {
                mCreateUIAction();
            }

            if (mAction != null)
            {
                mAction();
            }

            SetTutorialState(NtTutoiralState.None);
        }

        public void SetTutorialState(NtTutoiralState state)
        {
            mTutorialState = state;
        }

        public NtTutorialItemInfo(NtTutorialItemType type, float time, Action action)
        {
            mDelayType = type;
            mDelayTime = time;
            mAction = action;
            mStartTime = Time.realtimeSinceStartup;
        }

        /// <summary>
        /// Only the first non-null piece is asked, in the order arrow, highlight, portrait, second
        /// portrait. With none present, emerce_type 0 or 4 waits on delay_time: a step started at
        /// 10.0 with delay_time 3 returns true from 13.0. Types 1 and 5 wait on isClickFinished,
        /// and any other type finishes at once.
        /// </summary>
        public bool isFinished()
        {
            if (mPa != null)
            {
                return mPa.isFinised();
            }

            if (mHl != null)
            {
                return mHl.isFinised();
            }

            if (mLp != null)
            {
                return mLp.isFinised();
            }

            if (mLp2 != null)
            {
                return mLp2.isFinised();
            }

            if (mTutorialData.emerce_type == 0 || mTutorialData.emerce_type == 4)
            {
                return (Time.realtimeSinceStartup - mStartTime >= mTutorialData.delay_time);
            }

            //点击任意消失
            if (mTutorialData.emerce_type == 1 || mTutorialData.emerce_type == 5)
            {
                return isClickFinished;
            }
            return true;
        }

        /// <summary>
        /// Unlike isFinished, this marks every piece that is present, not just the first.
        /// </summary>
        public void SetFinish()
        {
            if (mPa != null)
            {
                mPa.SetFinished(true);
            }

            if (mHl != null)
            {
                mHl.SetFinished(true);
            }

            if (mLp != null)
            {
                mLp.SetFinished(true);
            }
            if (mLp2 != null)
            {
                mLp2.SetFinished(true);
            }
        }

        public void Clear()
        {
            if (mCoroutine != null)
            {
                NtTutorialMgr.Instance.StopCorotineEx(ref mCoroutine);
            }
            InnerClear();
        }

        /// <summary>
        /// Effects are stopped and the list is emptied but kept. Each UI piece is hidden and its
        /// reference dropped, so a second call skips it. Bound objects are destroyed without
        /// resetting their fields; Unity's bool conversion is false for null or destroyed objects.
        /// </summary>
        private void InnerClear()
        {
            if (mEffect != null)
            {
                for (int i = 0; i < mEffect.Count; i++)
                {
                    if (mEffect[i] != null)
                    {
                        mEffect[i].Stop();
                        mEffect[i] = null;
                    }
                }

                mEffect.Clear();
            }

            if (mPa != null)
            {
                mPa.Show(false, true);
                mPa = null;
            }

            if (mHl != null)
            {
                mHl.Show(false, true);
                mHl = null;
            }

            if (mLp != null)
            {
                mLp.Show(false, true);
                mLp = null;
            }

            if (mLp2 != null)
            {
                mLp2.Show(false, true);
                mLp2 = null;
            }

            if (mBindingObj)
            {
                UnityEngine.Object.Destroy(mBindingObj);
            }

            if (mBindingParentObj)
            {
                UnityEngine.Object.Destroy(mBindingParentObj);
            }
        }

        /// <summary>
        /// IsCoverMask 0 runs the full Clear; any other value leaves the coroutine running.
        /// </summary>
        public void AutoNoneForceClear()
        {
            if (mTutorialData.IsCoverMask == 0)
            {
                Clear();
            }
            else
            {
                InnerClear();
            }
        }

        /// <summary>
        /// IsCoverMask 0 marks the step finished on its page, 1 takes the forced path, and other
        /// values do neither. NtTutorialMgr receives the Finished state and mStartTime in every
        /// case.
        /// </summary>
        public void OnFinished()
        {
            if (mTutorialData.IsCoverMask == 0)
            {
                NtTutorialUtils.GetInstance().SetTutorialPageIdFinished((NtTutorialPageId)mTutorialData.page_type_id, mTutorialData.id, true);
            }
            else if (mTutorialData.IsCoverMask == 1)
            {
                OnForceTutorialFinished(this);
            }

            NtTutorialMgr.Instance.UpdateServerTutorialState(mTutorialData.id, NtTutoiralState.Finished, mStartTime);
        }

        /// <summary>
        /// Acts only when IsFinished is 1. TutorialEnd is raised only if IsCoverMask is also 1, and
        /// then mForceLastStepButton's onClick delegates run, so that button must be set.
        /// </summary>
        public static void OnForceTutorialFinished(NtTutorialItemInfo itemInfo)
        {
            if (itemInfo.mTutorialData.IsFinished == 1)
            {
                if (itemInfo.mTutorialData.IsCoverMask == 1)
                {
                    EventDispatcher.TriggerEvent<NtTutorialPageId, int>(EventName.TutorialEnd, (NtTutorialPageId)itemInfo.mTutorialData.page_type_id, itemInfo.mTutorialData.id);
                }

                EventDelegate.Execute(itemInfo.mForceLastStepButton.onClick);
            }
        }
    }
}
