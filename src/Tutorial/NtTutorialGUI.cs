/*
 * A MonoBehaviour that rebuilds display string lists each time it is enabled, using the master
 * tutorial dictionary and the names of four tutorial enums. OnStartTuroial looks up the tutorial
 * stored under curTutorialId, clears earlier tutorials through NtTutorialMgr, and then raises
 * either a one-item list event or a page event. SafeConvert and SafeConvertInt turn text into
 * numbers, reading empty text as 0 and a lone dash as -1.
 */
using Wizard;
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Tutorial
{
    public class NtTutorialGUI : MonoBehaviour
    {
        

        public UnityEngine.GUIStyle buttonstyle;
        private bool result;
        private float hsliderVale;
        private string text = "";
        private int selectIndex;
        public bool isNeedToShow;
        /// <summary>
        /// mList and mListStr are filled in the same loop, so mListStr[i] labels mList[i].
        /// </summary>
        private List<ZenvalorTutorialData> mList = new List<ZenvalorTutorialData>();
        private List<string> mListStr = new List<string>();
        private List<string> mUiTypeStr = new List<string>();
        private List<string> mSmallHandTypeStr = new List<string>();
        private List<string> mBigHandTypeStr = new List<string>();
        private List<string> mPageIdList = new List<string>();
        private int selecteIndex;

        public Vector2 scrollPosition = Vector2.zero;
        public Vector2 scrollPosition2 = Vector2.zero;

        /// <summary>
        /// Starts at 1. OnStartTuroial does nothing when the dictionary has no entry under this
        /// key.
        /// </summary>
        private int curTutorialId = 1;
        private int selected;
        private GameObject NtTutorialGuiNewObj;

        /// <summary>
        /// Activating the object runs OnEnable, so showing it also rebuilds every list.
        /// </summary>
        public void Show(bool flag) {
            gameObject.SetActive(flag);
        }

        private void OnEnable()
        {
            OnInitData();

        }

        /// <summary>
        /// All six lists are cleared first, so repeated enables do not stack duplicates. When
        /// Master or its dictionary is null or empty, the method returns before the enum lists are
        /// filled, so they stay empty too.
        /// </summary>
        public void OnInitData()
        {
            mList.Clear();
            mListStr.Clear();
            mUiTypeStr.Clear();
            mSmallHandTypeStr.Clear();
            mBigHandTypeStr.Clear();
            mPageIdList.Clear();

            if (Wizard.Data.Master == null)
                return;

            IDictionary<int,Wizard.ZenvalorTutorialData> data = Wizard.Data.Master.ZenvalorTutorialDic;
            if (data == null || data.Count == 0)
                return;

            foreach (KeyValuePair<int, Wizard.ZenvalorTutorialData> item in data)
            {
                mList.Add(item.Value);
                mListStr.Add("引导ID:"+item.Value.id);
            }

            for (int i = 0; i < (int)NtTutorialUIType.Max; i++)
            {
                mUiTypeStr.Add(((NtTutorialUIType)i).ToString());
            }

            for (int i = 0; i < (int)NtSmallHandType.Max; i++)
            {
                mSmallHandTypeStr.Add(((NtSmallHandType)i).ToString());
            }

            for (int i = 0; i < (int)NtBigHandType.Max; i++)
            {
                mBigHandTypeStr.Add(((NtBigHandType)i).ToString());
            }

            // Each entry pairs the enum name with its number, so value 3 shows as its name
            // followed by -3.
            for (int i = 0; i < (int)NtTutorialPageId.PageMax; i++)
            {
                mPageIdList.Add(((NtTutorialPageId)i).ToString() + "-" + i.ToString());
            }
        }

        private void Update()
        {

        }

        private void OnGUI()
        {

        }

        private void OnStop()
        {
            NtTutorialMgr.Instance.ClearLastTutorials();
        }

        private void OnStartTuroial(bool isSingleTutorial = true)
        {
            if (Wizard.Data.Master.ZenvalorTutorialDic != null && Wizard.Data.Master.ZenvalorTutorialDic.ContainsKey(curTutorialId))
            {
                ZenvalorTutorialData mTutorialData = Wizard.Data.Master.ZenvalorTutorialDic[curTutorialId];
                // Earlier tutorials are cleared before the new event is raised. When
                // isSingleTutorial is false, nothing is raised for a tutorial whose page_type_id
                // is 0.
                OnStop();
                if (isSingleTutorial)
                {
                    List<ZenvalorTutorialData> tutorialDicsList = new List<ZenvalorTutorialData>();
                    tutorialDicsList.Add(mTutorialData);
                    EventDispatcher.TriggerEvent<List<ZenvalorTutorialData>, MonoBehaviour>(EventName.TutorialEventGUIEditor, tutorialDicsList, null);
                }
                else
                {
                    if(mTutorialData.page_type_id!=0)
                        EventDispatcher.TriggerEvent<NtTutorialPageId, MonoBehaviour>(EventName.TutorialEventGUIPageEditor, (NtTutorialPageId)mTutorialData.page_type_id, null);
       
                }
            }
        }

        /// <summary>
        /// Null or empty text gives 0 and "-" gives -1, so a dash cannot be told apart from a
        /// literal -1. Any other text goes to float.Parse, which throws on text that is not a
        /// number.
        /// </summary>
        private float SafeConvert(string s)
        {
            float value = 0;
            if (!string.IsNullOrEmpty(s))
            {
                if (s .Equals("-"))
                {
                    return -1;
                }

                value = float.Parse(s);
            }

            return value;
        }

        /// <summary>
        /// Same rules as SafeConvert but through int.Parse, so "12" gives 12 and "2.5" throws.
        /// </summary>
        private int SafeConvertInt(string s)
        {
            int value = 0;
            if (!string.IsNullOrEmpty(s))
            {
                if (s .Equals("-") )
                {
                    return -1;
                }

                value = int.Parse(s);
            }

            return value;
        }



        private void DrawEditor()
        {
        }
    }
}
