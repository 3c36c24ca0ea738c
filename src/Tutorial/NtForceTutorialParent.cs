/*
 * Runs tutorial steps when a tutorial event arrives. While enabled, it listens for five events on
 * the event dispatcher. Each handler stops the previous run and starts a coroutine. The coroutine
 * waits a page-dependent delay, finds each step's scene object by path, and lets the tutorial
 * manager turn each step into items in mQueue. It then hands the queue to the manager to show.
 * Page events drop steps whose id is not above the page's stored tutorial id and sort the rest by
 * id; list events use the list as given. An empty queue fires TutorialEnd with id 0 at once.
 */
using System;
using Cute;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Wizard;
using Wizard.Event;
namespace Tutorial
{
    public class NtForceTutorialParent : MonoBehaviour 
    {
        /// <summary>
        /// Page of the current run: set by the page events, then read for the start delay and sent
        /// with every TutorialEnd event.
        /// </summary>
        protected NtTutorialPageId mPageId;
        /// <summary>
        /// Filled by the manager through a ref argument and then passed to StartToShow. Only the
        /// two page-based starts clear it first; the other starts append to whatever it still
        /// holds.
        /// </summary>
        public Queue<NtTutorialItemInfo> mQueue = new Queue<NtTutorialItemInfo>();
        protected MonoBehaviour mMb;
        /// <summary>
        /// Every start stops this coroutine before starting a new one, so one run at a time feeds
        /// mQueue from this component.
        /// </summary>
        protected Coroutine mCoroutine ;
        int mTutorialId;

        /// <summary>
        /// forceNoneMask true skips showing the mask even when the first item asks for one. A step
        /// with an empty path still goes to the manager, with a null object. A step whose path is
        /// set but not found is logged and also passed with null.
        /// </summary>
        public IEnumerator CheckToShowTutorial(List<ZenvalorTutorialData> list,bool forceNoneMask = false)
        {
            yield return IsNeedSpecialProcessBeforeTutorial();
            for(int i = 0;i<list.Count;i++)
            {
                GameObject go = null;
                if(string.IsNullOrEmpty(list[i].component_path)== false)
                {
                    go = GameObject.Find(list[i].component_path);
                    if(go == null)
                    {
                        Debug.LogError("Error : tutorialId:"+ list[i].id + ",can not find Path :" + list[i].component_path);
                    }
                }
                NtTutorialMgr.Instance.GetItemInfoByTeachPoint(list[i],go,ref this.mQueue,this.AddFinishedCopyObjFunc);
            }

            yield return InnerStartTutorial(forceNoneMask);
        }

        /// <summary>
        /// Every page waits 0.3 s, and three pages wait longer, so GameObject.Find in the caller
        /// runs only after this delay. For example, MainPage waits 0.3 + 1 = 1.3 s, while
        /// DeckGroupHomePage and CopyDialongConfirm wait 0.8 s; the final null adds one frame.
        /// </summary>
        IEnumerator IsNeedSpecialProcessBeforeTutorial()
        {
            yield return new WaitForSeconds(0.3f);
            if(mPageId == NtTutorialPageId.DeckGroupHomePage)
            {
                yield return new WaitForSeconds(0.5f);
            }
            if(mPageId == NtTutorialPageId.MainPage)
            {
                yield return new WaitForSeconds(1f);
            }
            if(mPageId == NtTutorialPageId.CopyDialongConfirm)
            {
                yield return new WaitForSeconds(0.5f);
            }
            yield return null;
        }

        /// <summary>
        /// Handed to the manager with each step as its finish hook. Only steps with IsCoverMask ==
        /// 1 report Finished and their start time to the server, but every step fires TutorialEnd
        /// with the current page and its own id.
        /// </summary>
        public virtual void AddFinishedCopyObjFunc(NtTutorialItemInfo itemInfo)
        {
            if(itemInfo.mTutorialData.IsCoverMask == 1)
            {
                NtTutorialMgr.Instance.UpdateServerTutorialState(itemInfo.mTutorialData.page_type_id,NtTutoiralState.Finished,itemInfo.mStartTime);    
            }
            EventDispatcher.TriggerEvent<NtTutorialPageId,int>(EventName.TutorialEnd,this.mPageId,itemInfo.mTutorialData.id);
        }

        void ClearQueque()
        {
            this.mQueue.Clear();
        }
        //event
        void BeginTutorial(NtTutorialPageId id,MonoBehaviour mb)
        {
            this.mPageId = id;
            if(this.mPageId != NtTutorialPageId.None)
            {
                this.mMb = mb;
                if(mCoroutine != null)
                {
                    StopCoroutine(mCoroutine);
                }
                mCoroutine = null;
                List<ZenvalorTutorialData> list = this.GetTeachPointList();
                // The lock only excludes other code that locks on the same queue; clearing comes
                // before the start so old items do not run again.
                lock(this.mQueue)
                {
                    ClearQueque();
                    this.mCoroutine = this.StartCoroutine(CheckToShowTutorial(list));
                }
            }
        }

        /// <summary>
        /// Keeps steps with an id above the page's stored tutorial id, in ascending id order. For
        /// example, page steps 3, 1, 5 with a stored id of 2 give [3, 5].
        /// </summary>
        List<ZenvalorTutorialData> GetTeachPointList()
        {
            List<ZenvalorTutorialData> tempList = new List<ZenvalorTutorialData>();
            List<ZenvalorTutorialData> list = NtTutorialUtils.GetInstance().GetTeachPointListByPageId(this.mPageId);
            int tutorialId = NtTutorialUtils.GetInstance().GetTutorialIdByPageId(this.mPageId);
            for(int i = 0;i<list.Count;i++)
            {
                if(list[i].id > tutorialId)
                {
                    tempList.Add(list[i]);
                }
            }
            tempList.Sort((ZenvalorTutorialData a,ZenvalorTutorialData b)=>
            {
                return a.id - b.id;
            });
            return tempList;
        }

        virtual public IEnumerator CheckTeachPoint()
        {
            yield return null;
        }

        /// <summary>
        /// The mask is shown only when the first queued item has IsCoverMask == 1 and forceNoneMask
        /// is false; later items do not affect it. An empty queue still sends TutorialEnd, with id
        /// 0, so listeners are not left waiting.
        /// </summary>
        protected IEnumerator InnerStartTutorial(bool forceNoneMask = false)
        {
            if(mQueue.Count > 0)
            {
                if(forceNoneMask == false)
                {
                    NtTutorialItemInfo itemInfo = mQueue.Peek();
                    if(itemInfo!= null  && itemInfo.mTutorialData.IsCoverMask == 1)
                    {
                        NtTutorialMgr.Instance.ShowMask(true);
                    }
                }
                NtTutorialMgr.Instance.StartToShow(this.mQueue);
            }
            else
            {
                EventDispatcher.TriggerEvent<NtTutorialPageId,int>(EventName.TutorialEnd,this.mPageId,0);
            }
            yield return null;
        }

        /// <summary>
        /// Looks the step up in the master tutorial dictionary. If the id is 0 or less, or is not
        /// present, nothing happens and any current run continues. Otherwise that one step runs
        /// alone, without the page filter.
        /// </summary>
        void OnBeginChaterTutorial(int tutorialId,MonoBehaviour mb) 
        {
            this.mTutorialId = tutorialId;
            this.mMb = mb;
            if(this.mTutorialId > 0)
            {
                IDictionary<int,ZenvalorTutorialData> dict = Data.Master.ZenvalorTutorialDic;
                if(dict.ContainsKey(this.mTutorialId) == true)
                {
                    List<ZenvalorTutorialData> list = new List<ZenvalorTutorialData>();
                    list.Add(dict[mTutorialId]);
                    if(mCoroutine != null)
                    {
                        StopCoroutine(mCoroutine);
                    }
                    mCoroutine = null;
                    this.mCoroutine = this.StartCoroutine(CheckToShowTutorial(list));
                }
            }
        }

        /// <summary>
        /// Runs the caller's list in its given order, without filtering by stored id or sorting.
        /// </summary>
        public void OnStartByList(List<ZenvalorTutorialData> list,MonoBehaviour mb)
        {
            this.mMb = mb;
            if(mCoroutine != null)
            {
              StopCoroutine(mCoroutine);
            }
            mCoroutine = null;
            this.mCoroutine = this.StartCoroutine(CheckToShowTutorial(list));
        }

        /// <summary>
        /// Same as OnStartByList, but the mask is never shown.
        /// </summary>
        void OnGUIEidtor(List<ZenvalorTutorialData> list,MonoBehaviour mb)
        {
            this.mMb = mb;
            if(mCoroutine != null)
            {
              StopCoroutine(mCoroutine);
            }
            mCoroutine = null;
            this.mCoroutine = this.StartCoroutine(CheckToShowTutorial(list,true));
        }

        /// <summary>
        /// Like BeginTutorial, but takes every step of the page regardless of the stored tutorial
        /// id. The steps are copied into a new list so that sorting leaves the list returned by the
        /// utils untouched.
        /// </summary>
        void OnGUIPageEidtor(NtTutorialPageId id,MonoBehaviour mb)
        {
            this.mPageId = id;
            if(this.mPageId != NtTutorialPageId.None)
            {
                this.mMb = mb;
                if(mCoroutine != null)
                {
                    StopCoroutine(mCoroutine);
                }
                mCoroutine = null;
                List<ZenvalorTutorialData> list = new List<ZenvalorTutorialData>();
                List<ZenvalorTutorialData> tempList = NtTutorialUtils.GetInstance().GetTeachPointListByPageId(this.mPageId);
                for(int i = 0;i<tempList.Count;i++)
                {
                    list.Add(tempList[i]);
                }
                list.Sort((ZenvalorTutorialData a,ZenvalorTutorialData b)=>
                {
                    return a.id - b.id;
                });
                lock(this.mQueue)
                {
                    ClearQueque();
                    this.mCoroutine = this.StartCoroutine(CheckToShowTutorial(list));
                }
            }
        }

        /// <summary>
        /// The five listeners here must stay paired with the removals in OnDisable, with the same
        /// names and type arguments, or a handler stays registered on a disabled component.
        /// </summary>
        virtual public void OnEnable()
        {
            EventDispatcher.AddListener<NtTutorialPageId,MonoBehaviour>(EventName.TutorialEvent,this.BeginTutorial);
            EventDispatcher.AddListener<int,MonoBehaviour>(EventName.TutorialChaterEvent,OnBeginChaterTutorial);
            EventDispatcher.AddListener<List<ZenvalorTutorialData>,MonoBehaviour>(EventName.TutorialEventByList,OnStartByList);
            EventDispatcher.AddListener<List<ZenvalorTutorialData>,MonoBehaviour>(EventName.TutorialEventGUIEditor,OnGUIEidtor);
            EventDispatcher.AddListener<NtTutorialPageId,MonoBehaviour>(EventName.TutorialEventGUIPageEditor,OnGUIPageEidtor);
        }

        virtual public void OnDisable()
        {
            EventDispatcher.RemoveListener<NtTutorialPageId,MonoBehaviour>(EventName.TutorialEvent,this.BeginTutorial);
            EventDispatcher.RemoveListener<int,MonoBehaviour>(EventName.TutorialChaterEvent,OnBeginChaterTutorial);
            EventDispatcher.RemoveListener<List<ZenvalorTutorialData>,MonoBehaviour>(EventName.TutorialEventByList,OnStartByList);
            EventDispatcher.RemoveListener<List<ZenvalorTutorialData>,MonoBehaviour>(EventName.TutorialEventGUIEditor,OnGUIEidtor);
            EventDispatcher.RemoveListener<NtTutorialPageId,MonoBehaviour>(EventName.TutorialEventGUIPageEditor,OnGUIPageEidtor);
        }
    }
}
