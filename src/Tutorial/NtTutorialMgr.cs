/*
 * Drives the tutorial overlays: it turns tutorial data records into NtTutorialItemInfo entries
 * bound to UI objects, shows them one at a time from a shared queue, and tears everything down
 * when a tutorial ends or times out. Callers build items with GetItemInfoByTeachPoint into their
 * own queue and then hand that queue to StartToShow, which moves the items into mQueue and
 * mTempQuene and starts a timeout. Each frame, Update runs the head item, waits for its UI to be
 * built, for it to finish and for its gap time to pass, then dequeues it. Items flagged for
 * immediate display are moved to mImmedialyList instead, and CheckHasFinish retires them. The
 * single instance is stored in Awake, survives scene loads, and also reports tutorial progress to
 * the server through network tasks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenvalor;
using Wizard;
using Cute;

namespace Tutorial
{
	public class NtTutorialMgr : MonoBehaviour
	{
        /// <summary>
        /// Immediate items move here from mQueue once their gap time has passed, so the queue can
        /// advance while they stay on screen; CheckHasFinish retires them one at a time and
        /// CleanQuequeAfterTutoial clears them all.
        /// </summary>
        private List<NtTutorialItemInfo> mImmedialyList = new List<NtTutorialItemInfo>();
		/// <summary>
		/// 教程队列
		/// </summary>
		public Queue<NtTutorialItemInfo> mQueue = new Queue<NtTutorialItemInfo>();

		/// <summary>
		/// 教程队列
		/// </summary>
		private Queue<NtTutorialItemInfo> mTempQuene = new Queue<NtTutorialItemInfo>();

		/// <summary>
		/// Compared against AccumulateTime, which sums Time.deltaTime, so it works as a limit in
		/// seconds: 500 * 12 = 6000 seconds after StartToShow, Update calls ClearLastTutorials.
		/// </summary>
		private int DefaultMaxSize = 500 * 12;

		/// <summary>
		/// 教程所在Layer
		/// </summary>
		public static int TutorialLayer = 24;
		/// <summary>
		/// Used in place of TutorialLayer for items whose data returns true from IsThisSpell, both
		/// for the binding object and for the panel arrow.
		/// </summary>
		public static int BattleLayer = 10;

		/// <summary>
		/// Name given to the helper child that GetItemInfoByTeachPoint creates under a target
		/// object; OnChangeCardListScale finds that child again by this name.
		/// </summary>
		public static string NtTutorialGameObjectName = "TutorialParent";

		/// <summary>
		/// Set in Awake and read through Instance; if a second manager wakes, the later one
		/// replaces the earlier.
		/// </summary>
		private static NtTutorialMgr m_inst;

		/// <summary>
		/// Applied to mCamera in Awake; SetCameraDepth can change it afterwards.
		/// </summary>
		private const int TutorialCameraDepth = 100;

		/// <summary>
		/// Rescales the TutorialParent child of obj so the overlay keeps a steady on-screen size
		/// while its ancestors are rescaled. Null obj, no loaded data, tutorial_step equal to 100,
		/// or no such child all leave it unchanged.
		/// </summary>
		public void OnChangeCardListScale(GameObject obj)
		{
			if (obj == null)
			{
				return;
			}

			if (Wizard.Data.Load != null)
			{
				if (Wizard.Data.Load.data._userTutorial.tutorial_step != 100)
				{
					//ngui坐标转换的问题
					Transform tutorialObj = obj.transform.Find(NtTutorialGameObjectName);
					if (tutorialObj != null)
					{
						Vector3 tempScale = Vector3.one;
						// Multiplies obj's local scale by that of every ancestor up to the root,
						// component by component, which gives the total scale while ignoring
						// rotation.
						for (Transform trans = obj.transform; trans != null; trans = trans.parent)
						{
							Vector3 selfScale = trans.localScale;
							tempScale = new Vector3(tempScale.x * selfScale.x,
								tempScale.y * selfScale.y, tempScale.z * selfScale.z);
						}
						// Defaults to 320 when there is no UIRoot above obj; otherwise half of the
						// root's activeHeight.
						float screenHeight = 640 / 2;
						UIRoot uiRoot = NGUITools.FindInParents<UIRoot>(obj);
						if (uiRoot != null)
						{
							screenHeight = uiRoot.activeHeight / 2;
						}

						// Only the x scale is used and then applied to all three axes. Example:
						// activeHeight 640 gives 320; a total x scale of 1/160 gives 160 / 320 =
						// 0.5, so the child is set to 0.5. A total scale of 1/320 gives 1, which
						// falls to the else branch.
						float toSetSize = Math.Abs(1f / tempScale.x) / screenHeight;
						// Results of 1 or more are capped at a scale of one, so this only ever
						// shrinks the child.
						if (toSetSize < 1)
						{
							tutorialObj.localScale = toSetSize * Vector3.one;
						}
						else
						{
							tutorialObj.localScale = Vector3.one;
						}
					}
				}
			}
		}

		/// <summary>
		/// True when width/height is within 0.01 of 1.6. For example, 1280x800 gives exactly 1.6
		/// and returns true, while 1920x1080 gives about 1.78 and returns false.
		/// </summary>
		public bool Is85ScreenAspect()
		{
			float ratio = (float)Screen.width / Screen.height;
			float dis85 = Math.Abs((float)8 / (float)5 - ratio);
			if (dis85 < 0.01f)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Same test against 4/3: 1024x768 gives 1.333 and returns true.
		/// </summary>
		public bool Is43ScreenAspect()
		{
			float ratio = (float)Screen.width / Screen.height;
			float dis43 = Math.Abs((float)4 / (float)3 - ratio);
			if (dis43 < 0.01f)
			{
				return true;
			}
			return false;
		}

		public bool isNeedShowTutorialPopupDilag()
		{
			return OpenFlagMgr.IsEnabled(OpenFlagType.ORIGINAL_TUTORIAL);
		}
      
		/// <summary>
		/// 延时调用某方法
		/// </summary>
		public void DelayFuncCall(Action FuncCall, float delayTime)
		{
			// The coroutine runs on this component, so it stops if this GameObject is deactivated
			// or destroyed before the delay ends, and the call never happens.
			StartCoroutine(DelayCallFunc(FuncCall, delayTime));
		}

		IEnumerator DelayCallFunc(Action FuncCall, float delayTime)
		{
			yield return new WaitForSeconds(delayTime);
			// The callback is checked only after the wait, so a null action just lets the
			// coroutine end.
			if (FuncCall != null)
			{
				FuncCall();
			}
		}

		/// <summary>
		/// Renders only TutorialLayer, because Awake sets its culling mask that way; Awake also
		/// disables it.
		/// </summary>
		[SerializeField]
		private Camera mCamera;

		[SerializeField]
		private NtToturialLeftPortart _NtTutorialLeftPortraitObj;

		[SerializeField]
		private NtTutorialHighLight _NtHighLightObj;

		[SerializeField]
		private NtTutorialMask _NtMaskObj;

		[SerializeField]
		private NtTutorialPanelArrow _NtPanelAndArrow;

		[SerializeField]
		private NtTutorialPanelArrow _NtPanelAndArrow2;

		[SerializeField]
		private int mTuorialId;

		[SerializeField]
		private Vector3 mTutorialPos;

		[SerializeField]
		private NtTutorialLeftPortrait2 _NtLeftPortraitObj2;

		//protoType
		private NtTutorialMask mNtMask;

		/// <summary>
		/// Container with its own UIPanel, made by NewToutrialObj; ClearObjList destroys its
		/// children but keeps the container.
		/// </summary>
		private GameObject mToturialObjList;

		/// <summary>
		/// Holder whose child MonoBehaviour components OnDestoryScripts destroys when a tutorial is
		/// cleared.
		/// </summary>
		private GameObject mToturialScriptObj;

		/// <summary>
		/// Created once by CreateTutorialPortrait and reused afterwards; ShowPortrait only toggles
		/// it and never destroys it.
		/// </summary>
		private NtToturialLeftPortart mPortrait;

		//第二种立绘
		private NtTutorialLeftPortrait2 mPortrait2;

		/// <summary>
		/// Builds a portrait only when emerce_type is 3 and returns null for any other value; obj
		/// must be non-null in that case because its transform is read. The TweenScale end value
		/// and current value are both forced to one so the portrait appears at full size.
		/// </summary>
		public NtTutorialLeftPortrait2 CreateTutorialPortrait2(GameObject obj, ZenvalorTutorialData data)
		{
			NtTutorialLeftPortrait2 result = null;
			if (data.emerce_type == 3)
			{
				result = CreateTutorialPortrait2(obj.transform, data);

				//设置左教师大小
				TweenScale tw = result.GetComponent<TweenScale>();
				if (tw != null)
				{
					tw.to = Vector3.one;
					tw.value = Vector3.one;
				}
				result.Show(true, true);
			}

			return result;
		}

		/// <summary>
		/// Keeps at most one second-style portrait: any earlier instance is destroyed before a new
		/// one is instantiated, parented to trans at its world position, and put on TutorialLayer.
		/// </summary>
		public NtTutorialLeftPortrait2 CreateTutorialPortrait2(Transform trans, ZenvalorTutorialData data)
		{
			//一些上次的没销毁
			if (mPortrait2 != null)
			{
				if (mPortrait2.gameObject != null)
				{
					Destroy(mPortrait2.gameObject);
				}
				mPortrait2 = null;
			}
			//开始创建
			mPortrait2 = Instantiate(_NtLeftPortraitObj2) as NtTutorialLeftPortrait2;
			mPortrait2.SetParent(trans);
			mPortrait2.SetWorldPos(trans.position);
			mPortrait2.SetLayer(TutorialLayer);
			mPortrait2.SetData(data);
			mPortrait2.Show(true, true);
			return mPortrait2;
		}

		/// <summary>
		/// Lazily creates the first-style portrait under this manager and places it at the left
		/// edge. Example: with the default 446x184 and a 1280-wide screen, x = -640 + 223 + 70 =
		/// -347 and y = 92 + 50 = 142, using integer division.
		/// </summary>
		public NtToturialLeftPortart CreateTutorialPortrait()
		{
			if (mPortrait == null)
			{
				mPortrait = Instantiate(_NtTutorialLeftPortraitObj) as NtToturialLeftPortart;
				mPortrait.transform.transform.parent = transform;
				mPortrait.transform.localScale = Vector3.one;
				int width = 446;
				int height = 184;
				UISprite sp = mPortrait.transform.transform.GetComponentInChildren<UISprite>();
				if (sp != null)
				{
					width = sp.width;
					height = sp.height;
				}
				mPortrait.transform.localPosition = new Vector3(-Screen.width / 2 + width / 2 + 70, height / 2 + 50, 0);
				mPortrait.Show(true, true);

				//以后通用位置
				UIAnchor anchor = mPortrait.transform.transform.GetComponent<UIAnchor>();
				if (anchor != null)
				{
					if (UIManager.IsIphoneX)
					{
						anchor.pixelOffset = new Vector2(50, 42);
					}
					else
					{
						anchor.pixelOffset = new Vector2(42, 42);
					}

                    anchor.runOnlyOnce = true;
					anchor.enabled = true;
				}
			}
			return mPortrait;
		}

		/// <summary>
		/// Only emerce_type 2 produces a portrait; any other value returns null, and that null
		/// value is what StatToShowTutorialUI tests before waiting.
		/// </summary>
		public NtToturialLeftPortart CreateTutorialPortrait(ZenvalorTutorialData data)
		{
			NtToturialLeftPortart result = null;
			if (data.emerce_type == 2)
			{
				result = CreateTutorialPortrait();
				result.SetLayer(TutorialLayer);
				result.SetData(data);

				//设置左教师大小
				TweenScale tw = result.GetComponent<TweenScale>();
				if (tw != null)
				{
					tw.to = Vector3.one;
					tw.value = Vector3.one;
				}
				result.Show(true, true);
			}

			return result;
		}

		public void ShowPortrait(bool isShow)
		{
			if (mPortrait != null)
			{
				mPortrait.gameObject.SetActive(isShow);
			}
		}

		/// <summary>
		/// Idempotent: each holder is built only when absent, so Awake, the OpenPreChaterTutorial
		/// overloads and CloneObject can all call it freely.
		/// </summary>
		private void NewToutrialObj()
		{
			if (mToturialObjList == null)
			{
				mToturialObjList = new GameObject("NtTutorialObjList");
				mToturialObjList.AddComponent<UIPanel>();
				mToturialObjList.transform.parent = transform;
				mToturialObjList.transform.localScale = Vector3.one;
			}

			if (mToturialScriptObj == null)
			{
				mToturialScriptObj = new GameObject("mToturialScriptObj");
				mToturialScriptObj.transform.parent = transform;
				mToturialScriptObj.transform.localScale = Vector3.one;
				mToturialScriptObj.SetActive(true);
			}
		}

		MonoBehaviour m_curMb = null;

		/// <summary>
		/// Seconds accumulated by Update since the last StartToShow, while isDirty is set.
		/// </summary>
		private float AccumulateTime;

		/// <summary>
		/// Set by StartToShow and cleared by ClearLastTutorials or the timeout; while false, Update
		/// does not advance AccumulateTime.
		/// </summary>
		private bool isDirty;

		public void OpenTutorialByPageId(NtTutorialPageId pageId, MonoBehaviour mb)
		{
		}

		/// <summary>
		/// Only records mb and broadcasts TutorialChaterEvent with the id and mb through
		/// EventDispatcher; this method shows nothing itself.
		/// </summary>
		public void OpenPreChaterTutorial(int tutoiralId, MonoBehaviour mb)
		{
			//记录当前的mono
			NewToutrialObj();
			m_curMb = mb;
			EventDispatcher.TriggerEvent<int,MonoBehaviour>(EventName.TutorialChaterEvent, tutoiralId, mb);
		}

		/// <summary>
		/// Looks up each id in the master tutorial table in order. Unknown ids are skipped silently
		/// and repeated ids are added again. The event fires only when at least one record was
		/// found, so a list with no matches does nothing.
		/// </summary>
		public void OpenPreChaterTutorial(List<int> list, MonoBehaviour mb = null)
		{
			//记录当前的mono
			NewToutrialObj();
			m_curMb = mb;
			IDictionary<int, ZenvalorTutorialData> curDic = Wizard.Data.Master.ZenvalorTutorialDic;
			List<ZenvalorTutorialData> targetlist = new List<ZenvalorTutorialData>();
			//将对应的数据放入队列
			for (int i = 0; i < list.Count; ++i)
			{
				if (curDic.ContainsKey(list[i]))
				{
					targetlist.Add(curDic[list[i]]);
				}
			}
			//开始播放
			if (targetlist.Count > 0)
			{
				EventDispatcher.TriggerEvent<List<ZenvalorTutorialData>, MonoBehaviour>(EventName.TutorialEventByList, targetlist, mb);
			}
		}

		/// <summary>
		/// Resolves path under the UIManager's transform. A null or empty path, or a path that is
		/// not found, logs an error and returns null; a missing UIManager instance returns null
		/// without logging.
		/// </summary>
		public GameObject UIManagerFindByPath(string path)
		{
			if (UIManager.GetInstance() == null)
			{
				return null;
			}
			Transform tempTrans = string.IsNullOrEmpty(path) ? null : UIManager.GetInstance().transform.Find(path);
			if (tempTrans == null)
			{
				Debug.LogError("Error: tutorial can not find path object:" + path);
				return null;
			}
			return tempTrans.gameObject;
		}

		/// <summary>
		///Tutorial的中的Script要随着TutorialMng的生命周期走
		/// </summary>
		private void OnDestoryScripts()
		{
			// Destroys each MonoBehaviour component found on the holder and its children; the
			// GameObjects themselves remain.
			if (mToturialScriptObj != null)
			{
				MonoBehaviour[] mbList = mToturialScriptObj.GetComponentsInChildren<MonoBehaviour>();
				if (mbList != null)
				{
					for (int i = 0; i < mbList.Length; ++i)
					{
						Destroy(mbList[i]);
					}
				}
			}
		}

		/// <summary>
		/// Handler for TutorialEnd, subscribed only while this component is enabled. It clears the
		/// whole current tutorial before marking the page and tutorial as finished.
		/// </summary>
		private void OnTutorialEnd(NtTutorialPageId pId, int tutorialId)
		{
			ClearLastTutorials();

			NtTutorialUtils.GetInstance().SetTutorialPageIdFinished(pId, tutorialId, true);
		}

		private void CleanQuequeAfterTutoial()
		{
			// mTempQuene still holds items that Update has already dequeued from mQueue, so this
			// reaches every item given to StartToShow since the last cleanup.
			if (mTempQuene != null)
			{
				while (mTempQuene.Count > 0)
				{
					NtTutorialItemInfo ni = mTempQuene.Dequeue();
					if (ni != null)
					{
						ni.Clear();
					}
				}
			}
			if(mImmedialyList != null)
			{
                for (int i = 0; i < mImmedialyList.Count; ++i)
                {
                    if (mImmedialyList[i] != null)
                    {
                        mImmedialyList[i].Clear();
                    }
                }
                // Clear is called on each entry before the list is emptied, so immediate items
                // still on screen are torn down too.
                mImmedialyList.Clear();
            }
        }

		/// <summary>
		/// 清理上次的教程
		/// </summary>
		public void ClearLastTutorials()
		{
			//把已经挂上去的删除
			ClearObjList();

			//2.需要销毁Script 
			ShowMask(false);
			// ShowMask(false) above creates the mask if it does not exist yet, while ShowPortrait
			// leaves an absent portrait alone.
			ShowPortrait(false);
			OnDestoryScripts();
			CleanQuequeAfterTutoial();

			//3.情况状态
			mQueue.Clear();
			// Clearing isDirty here stops the timeout, so it cannot fire again on an already
			// cleared tutorial.
			isDirty = false;
		}

		private void ClearObjList()
		{
			if (mToturialObjList != null)
			{
				for (int i = 0; i < mToturialObjList.transform.childCount; ++i)
				{
					// Destroy takes effect at the end of the frame, so childCount stays the same
					// during this loop and indexing reaches every child.
					Destroy(mToturialObjList.transform.GetChild(i).gameObject);
				}
			}
		}

		private void OnEnable()
		{
			//消失信息监听
			EventDispatcher.AddListener<NtTutorialPageId,int>(EventName.TutorialEnd, OnTutorialEnd);
		}

		private void OnDisable()
		{
			// Clears objects on disable, and from then on TutorialEnd events are ignored until
			// OnEnable subscribes again.
			ClearObjList();
			//p界面消失监听
			EventDispatcher.RemoveListener<NtTutorialPageId,int>(EventName.TutorialEnd, OnTutorialEnd);
		}

		public NtTutorialMask CreateMask()
		{
			if (mNtMask == null)
			{
				mNtMask = Instantiate(_NtMaskObj) as NtTutorialMask;
				mNtMask.transform.transform.parent = transform;
				mNtMask.transform.localScale = Vector3.one;
				// Made 500 units larger than the screen in each dimension so the mask covers past
				// the edges.
				mNtMask.SetSize(Screen.width + 500, Screen.height + 500);
			}
			return mNtMask;
		}

		/// <summary>
		/// Always creates the mask first, so mNtMask is non-null below. When showing, any
		/// TweenScale on the mask is removed at once; hiding leaves it in place.
		/// </summary>
		public void ShowMask(bool isShow)
		{
			CreateMask();
			if (isShow)
			{
				TweenScale ts = mNtMask.gameObject.GetComponent<TweenScale>();
				if (ts != null)
				{
					DestroyImmediate(ts);
				}
			}
			mNtMask.Show(isShow, false);
		}

		public NtTutorialPanelArrow CreatePanelAndArrow(GameObject CopyObj, ZenvalorTutorialData tutorialData)
		{
			if (CopyObj == null)
			{
				return null;
			}

			NtTutorialUIType type = tutorialData.mUIType;

			// Only UI types above UIError and up to ArrowRight get a panel arrow; every other type
			// returns null.
			if (type > NtTutorialUIType.UIError && type <= NtTutorialUIType.ArrowRight)
			{
				NtTutorialPanelArrow result = null;

				// emerce_type 4 or 5 selects the second prefab; any other value uses the first.
				if (tutorialData.emerce_type == 4 || tutorialData.emerce_type == 5)
				{
					result = Instantiate(_NtPanelAndArrow2) as NtTutorialPanelArrow;
				}
				else
				{
					result = Instantiate(_NtPanelAndArrow) as NtTutorialPanelArrow;
				}

				result.SetParent(CopyObj.transform);
				result.SetWorldPos(CopyObj.transform.position);
				result.SetLayer(tutorialData.IsThisSpell() ? BattleLayer : TutorialLayer);
				result.SetData(tutorialData);
				result.Show(true, true);
				result.SetCallBack(() => { });

				if (type > NtTutorialUIType.UIError && type <= NtTutorialUIType.ArrowRight)
				{
					// The UI type's integer value is cast directly to the arrow direction, so the
					// two enums must keep matching numeric values.
					int arrowDir = (int)type;
					result.SetArrowDir((NtTutorialPanelArrow.ArrwoDirection)arrowDir);
				}

				return result;
			}

			return null;
		}

        //增加pp条的Layer
        public void AjustPPanelLayer(int layer)
        {
            // Gives the battle player's PP panel a UIPanel if it has none and moves it and all its
            // children onto the given layer. Any null link in the chain makes it do nothing.
            BattleManagerBase battle_mgr = BattleManagerBase.GetIns();
            if (battle_mgr != null)
            {
                if (battle_mgr.BattlePlayer.StatusPanelControl != null)
                {
                    if (battle_mgr.BattlePlayer.StatusPanelControl.GetPPPanel() != null)
                    {
                        NGUITools.AddMissingComponent<UIPanel>(battle_mgr.BattlePlayer.StatusPanelControl.GetPPPanel());
                        SetLayer(battle_mgr.BattlePlayer.StatusPanelControl.GetPPPanel().transform, layer);
                    }
                }
            }
        }

        //下沉pp条
        public void BelowPPanelLayer()
        {
            BattleManagerBase battle_mgr = BattleManagerBase.GetIns();
            if (battle_mgr != null)
            {
                if (battle_mgr.BattlePlayer.StatusPanelControl != null)
                {
                    if (battle_mgr.BattlePlayer.StatusPanelControl.GetPPPanel() != null)
                    {
                        // Undoes AjustPPanelLayer only when a UIPanel is present: the panel is
                        // moved back to TutorialLayer and its UIPanel is destroyed.
                        UIPanel pp = battle_mgr.BattlePlayer.StatusPanelControl.GetPPPanel().GetComponent<UIPanel>();
                        if (pp != null)
                        {
                            SetLayer(battle_mgr.BattlePlayer.StatusPanelControl.GetPPPanel().transform, TutorialLayer);
                            GameObject.Destroy(pp);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when CopyObj is null. Otherwise it returns a list that may be empty,
        /// holding up to two hand effects (small hand first, then big hand), both on TutorialLayer.
        /// </summary>
        public List<Effect> CreateAllhandEffect(GameObject CopyObj, ZenvalorTutorialData tutorialData)
		{
			NtSmallHandType sh = tutorialData.mSmallHandType;
			NtBigHandType bh = tutorialData.mBigHandType;

			List<Effect> handList = new List<Effect>();

			if (CopyObj == null)
			{
				return null;
			}

			if (sh != NtSmallHandType.NtSmallHandNone)
			{
				Effect effect = null;
				// Each effect starts 0.06 world units above the target and then gets the data's
				// per-hand local offset, for example SmallHandPosX and SmallHandPosY.
				Vector3 pos = CopyObj.transform.position + Vector3.up * 0.06f;
				// The rotation is picked from the direction: bottom 180 degrees, left 90, right
				// -90, top 0 about z.
				if (sh == NtSmallHandType.NtSmallHandBottom)
				{
					effect = GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_TUTORIAL_TAP_1, pos, UnityEngine.Quaternion.Euler(0, 0, 180), -1);
				}
				else if (sh == NtSmallHandType.NtSmallHandLeft)
				{
					effect = GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_TUTORIAL_TAP_1, pos, UnityEngine.Quaternion.Euler(0, 0, 90), -1);
				}
				else if (sh == NtSmallHandType.NtSmallHandRight)
				{
					effect = GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_TUTORIAL_TAP_1, pos, UnityEngine.Quaternion.Euler(0, 0, -90), -1);
				}
				else if (sh == NtSmallHandType.NtSmallHandTop)
				{
					effect = GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_TUTORIAL_TAP_1, pos, UnityEngine.Quaternion.Euler(0, 0, 0), -1);
				}

				Vector3 tempv = effect.transform.localPosition;
				effect.transform.localPosition = new Vector3(tempv.x + tutorialData.SmallHandPosX, tempv.y + tutorialData.SmallHandPosY, tempv.z);
				NtTutorialMgr.Instance.SetLayer(effect.transform, NtTutorialMgr.TutorialLayer);
				handList.Add(effect);
			}

			if (bh != NtBigHandType.NtBigHandNone)
			{
				Effect effect = null;
				Vector3 pos = CopyObj.transform.position + Vector3.up * 0.06f;
				if (bh == NtBigHandType.NtBigHandBottom)
				{
					effect = GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_TUTORIAL_TAP_2, pos, UnityEngine.Quaternion.Euler(0, 0, 180), -1);
				}
				else if (bh == NtBigHandType.NtBigHandLeft)
				{
					effect = GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_TUTORIAL_TAP_2, pos, UnityEngine.Quaternion.Euler(0, 0, 90), -1);
				}
				else if (bh == NtBigHandType.NtBigHandRight)
				{
					effect = GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_TUTORIAL_TAP_2, pos, UnityEngine.Quaternion.Euler(0, 0, -90), -1);
				}
				else if (bh == NtBigHandType.NtBigHandTop)
				{
					effect = GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_TUTORIAL_TAP_2, pos, UnityEngine.Quaternion.Euler(0, 0, 0), -1);
				}

				Vector3 tempv = effect.transform.localPosition;
				effect.transform.localPosition = new Vector3(tempv.x + tutorialData.BigHandPosX, tempv.y + tutorialData.BigHandPosY, tempv.z);
				NtTutorialMgr.Instance.SetLayer(effect.transform, NtTutorialMgr.TutorialLayer);
				handList.Add(effect);
			}

			return handList;
		}


		/// <summary>
		/// Only the four HighLight UI types, from HighLightLeft to HighLightBottom, create a frame,
		/// each mapped to the matching frame direction; other types or a null CopyObj return null.
		/// </summary>
		public NtTutorialHighLight CreateHighLight(GameObject CopyObj, ZenvalorTutorialData tutorialData)
		{
			if (CopyObj == null)
			{
				return null;
			}

			NtTutorialUIType type = tutorialData.mUIType;

			if (type >= NtTutorialUIType.HighLightLeft && type <= NtTutorialUIType.HighLightBottom)
			{
				NtTutorialHighLight result = Instantiate(_NtHighLightObj) as NtTutorialHighLight;
				result.SetParent(CopyObj.transform);
				result.SetWorldPos(CopyObj.transform.position);
				result.SetLayer(TutorialLayer);
				result.SetData(tutorialData);
				result.Show(true, true);
				result.SetCallBack(() => { });
				if (type == NtTutorialUIType.HighLightLeft)
				{
					result.SetDirection(NtFrameDirectionType.Left);
				}
				else if (type == NtTutorialUIType.HighLightRight)
				{
					result.SetDirection(NtFrameDirectionType.Right);
				}
				else if (type == NtTutorialUIType.HighLightTop)
				{
					result.SetDirection(NtFrameDirectionType.Top);
				}
				else if (type == NtTutorialUIType.HighLightBottom)
				{
					result.SetDirection(NtFrameDirectionType.Bottom);
				}
				return result;
			}

			return null;
		}

		public static NtTutorialMgr Instance
		{
			get
			{
				return m_inst;
			}
		}

		/// <summary>
		/// Order matters: the holders and layers must exist before the camera is set up. The camera
		/// is given only TutorialLayer and the fixed depth, then disabled together with its
		/// UICamera and AspectCamera, so it neither renders nor takes input until something turns
		/// it on again.
		/// </summary>
		private void Awake()
		{
			m_inst = this;
			NewToutrialObj();
			_NtPanelAndArrow.Show(false, false);
			SetLayer(transform, TutorialLayer);
			mCamera.cullingMask = 1 << TutorialLayer;
			mCamera.depth = TutorialCameraDepth;

			DontDestroyOnLoad(gameObject);

			//disnable 掉系统的
			mCamera.enabled = false;
			//事件
			UICamera tempUIc = transform.GetComponent<UICamera>();
			if (tempUIc != null)
			{
				tempUIc.enabled = false;
			}

			AspectCamera tempac = transform.GetComponent<AspectCamera>();
			if (tempac != null)
			{
				tempac.enabled = false;
			}
		}


		/// <summary>
		/// 上报状态
		/// </summary>
		/// <param name="tutorialId"></param>
		/// <param name="state"></param>
		public void UpdateServerTutorialState(int tutorialId, NtTutoiralState state, float  startTime)
		{
			// Does nothing for an id missing from the master table. Otherwise it sends seven
			// strings: id, page type, timestamp, whole seconds elapsed, state as an integer, page
			// type again, and description.
			IDictionary<int, ZenvalorTutorialData> curDic = Wizard.Data.Master.ZenvalorTutorialDic;
			if (curDic.ContainsKey(tutorialId))
            {
                string[] parameter = new string[7];
                NtTutorialTask task = new NtTutorialTask();
				//根据tutorialId读取表格找到page type id，
				parameter[0] = tutorialId.ToString();
				parameter[1] = curDic[tutorialId].page_type_id.ToString();
                // The time stamp counts from the local epoch, so it is given the server time as local time.
                DateTime dateTimes = TaskUtils.GetInst().GetTaskServerLocalTime();
                parameter[2] = NtTutorialUtils.GetInstance().GetTimeStamp(dateTimes);
				// Elapsed time is truncated to whole seconds on realtimeSinceStartup. For example,
				// startTime 10.2 and a current time of 25.9 give 15.
				parameter[3] = ((int)(Time.realtimeSinceStartup - startTime)).ToString();
				parameter[4] = ((int)(state)).ToString();
				parameter[5] = curDic[tutorialId].page_type_id.ToString();
                parameter[6] = curDic[tutorialId].desc; //从新版表格中取
                task.SetParameter(parameter);

                // Both outcomes are routed to handlers that do nothing, so a failed report is not
                // retried.
                StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, (NetworkTask.ResultCode resultCode) =>
                {
                    OnUpdateServerSuccess(resultCode);
                },
                        (NetworkTask.ResultCode resultCode) =>
                        {
                            OnUpdateServerFail();
                        }, null, true, false, false, true));
            }
        }

		/// <summary>
		/// Sends the state with empty success and failure callbacks; the result is not acted on.
		/// </summary>
		public void UpdateFreshmanState(int state)
		{
			NtFreshmanTask nf = new NtFreshmanTask();
			nf.SetParameter(state);

			StartCoroutine(Cute.Toolbox.NetworkManager.Connect(nf, (NetworkTask.ResultCode resultCode) =>
			{
			},
					(NetworkTask.ResultCode resultCode) =>
					{
					}, null, true, false, false, true));
		}
		/// <summary>
		/// 数据上报成功
		/// </summary>
		void OnUpdateServerSuccess(NetworkTask.ResultCode code)
		{

		}
		/// <summary>
		/// 数据上报失败
		/// </summary>
		void OnUpdateServerFail()
		{

		}

		/// <summary>
		/// Builds one item's UI step by step and waits 0.2 seconds after each piece that was
		/// created; isCreateFinish is false until the end, and Update and CheckHasFinish wait for
		/// that flag. Example: a type-1 item with binding object, panel arrow, highlight and hands
		/// takes 4 x 0.2 = 0.8 seconds.
		/// </summary>
		private IEnumerator StatToShowTutorialUI(NtTutorialItemInfo itemInfo, ZenvalorTutorialData dataPonit1)
		{
			itemInfo.isCreateFinish = false;
			GameObject CopyObj = itemInfo.mBindingObj;
			if (CopyObj != null)
			{
				if (itemInfo.mBindingParentObj != null)
				{
					// The binding object and its TutorialParent were created inactive by
					// GetItemInfoByTeachPoint, so they are first shown here.
					itemInfo.mBindingParentObj.SetActive(true);
				}
				CopyObj.SetActive(true);
				yield return new WaitForSeconds(0.2f);
			}

			if (dataPonit1.emerce_type == 2)
			{
				itemInfo.mLp = CreateTutorialPortrait(dataPonit1);
				if (itemInfo.mLp != null)
				{
					yield return new WaitForSeconds(0.2f);
				}
			}else if (dataPonit1.emerce_type == 3)
			{
				itemInfo.mLp2 = CreateTutorialPortrait2(CopyObj, dataPonit1);
				if (itemInfo.mLp2 != null)
				{
					yield return new WaitForSeconds(0.2f);
				}
			}
			else
			{
				itemInfo.mPa = CreatePanelAndArrow(CopyObj, dataPonit1);
				if (itemInfo.mPa != null)
				{
					yield return new WaitForSeconds(0.2f);
				}
				itemInfo.mHl = CreateHighLight(CopyObj, dataPonit1);
				if (itemInfo.mHl != null)
				{
					yield return new WaitForSeconds(0.2f);
				}
			}

			// CreateAllhandEffect returns an empty, non-null list when no hand is configured, so
			// this wait still happens unless CopyObj was null.
			itemInfo.mEffect = CreateAllhandEffect(CopyObj, dataPonit1);
			if (itemInfo.mEffect != null)
			{
				yield return new WaitForSeconds(0.2f);
			}

			itemInfo.isCreateFinish = true;
			yield return null;
		}

		/// <summary>
		/// Builds an item for one tutorial record, adds it to curQueQue and returns it; null data
		/// returns null and adds nothing. Without originalObj the item is still queued, just with
		/// no binding object.
		/// </summary>
		public NtTutorialItemInfo GetItemInfoByTeachPoint(ZenvalorTutorialData dataPonit1, GameObject originalObj, ref Queue<NtTutorialItemInfo> curQueQue, 
			System.Action<NtTutorialItemInfo> AddCopyFinishFunc)
		{
			IDictionary<int, ZenvalorTutorialData> curDic = Wizard.Data.Master.ZenvalorTutorialDic;
			NtTutorialItemInfo result = null;
			if (dataPonit1 != null)
			{
				float delaytime = dataPonit1.delay_time;
				NtTutorialItemType delaytype = (NtTutorialItemType)dataPonit1.emerce_type;
				result = new NtTutorialItemInfo();
				// Immediate items are those with both turn_id and chapter_id greater than zero;
				// Update moves them to mImmedialyList once their gap time passes.
				result.mIsImmediatelyShow = (dataPonit1.turn_id > 0 && dataPonit1.chapter_id > 0);
				//原始自身立绘不需要教程教程UI,A不需要创建Object,只需要创建信息即可
				//按钮被遮罩
				bool isHideMask = dataPonit1.IsCoverMask == 1;
				// With IsCoverMask equal to 1, a clickable clone is placed above the mask;
				// otherwise an empty, scale-corrected anchor object is placed on the original.
				if (originalObj != null)
				{
					if (isHideMask)
					{
						GameObject cloneObject = Instance.CloneObject(originalObj);

						//解决透视投影不解除对应的panel
						UISprite sp = cloneObject.GetComponent<UISprite>();
						if (sp != null)
						{
							sp.leftAnchor.target = null;
							sp.rightAnchor.target = null;
							sp.topAnchor.target = null;
							sp.bottomAnchor.target = null;
						}
						//事件
						UIButton tempButton = cloneObject.GetComponent<UIButton>();
						// A BoxCollider sized from the object's bounds is added only when the
						// button itself is added here and no collider exists.
						if (tempButton == null)
						{
							tempButton = cloneObject.AddComponent<UIButton>();
							if (cloneObject.GetComponent<BoxCollider>() == null)
							{
								BoxCollider tempCollider = cloneObject.AddComponent<BoxCollider>();
								int width, height;
								NtTutorialUtils.GetInstance().GetGameObjBoundsSize(cloneObject, out width, out height);
								tempCollider.size = new Vector2(width, height);
							}
						}
						// Handlers copied onto the clone are cleared first, so a click on a step
						// that is not the last one only marks the item clicked.
						tempButton.onClick.Clear();
						EventDelegate.Add(tempButton.onClick, () => { result.isClickFinished = true; });
						//最后一步
						if (dataPonit1.IsFinished == 1)
						{
							//需要添加响应
							UIButton clk = originalObj.GetComponent<UIButton>();
							if (clk && clk.onClick.Count > 0)
							{
								// On the final step, the original button's delegates are added
								// after the click marker. When there are none, the original
								// UIEventListener is called with the clone as sender.
								tempButton.onClick.AddRange(clk.onClick);
							}
							else
							{
								// 控制原来对象
								UIEventListener listener = originalObj.GetComponent<UIEventListener>();
								if (listener != null)
								{
									EventDelegate.Add(tempButton.onClick, () => {
										if (listener.onClick != null) {
											listener.onClick(cloneObject);
										}
									});
								}
							}

							//点击之后自爆
							EventDelegate.Add(tempButton.onClick, () => {
								if (result != null)
								{
									result.SetFinish();
								}
							});

							// SetFinish is added last, so it runs after the forwarded original
							// handlers.
							result.mForceLastStepButton = tempButton;
						}
						//创建父物体添加需要的组件
						GameObject tutorialparent = new GameObject(NtTutorialGameObjectName);
						tutorialparent.transform.parent = originalObj.transform;
						tutorialparent.transform.localScale = Vector3.one;
						tutorialparent.transform.localEulerAngles = originalObj.transform.localEulerAngles;
						UIPanel tempPanel = tutorialparent.AddComponent<UIPanel>();

						// The clone sits under its own UIPanel at depth 20, parented to the
						// original so it follows it.
						tempPanel.depth = 20;
						//copyobj
						cloneObject.transform.parent = tutorialparent.transform;
						cloneObject.transform.position = originalObj.transform.position;
						cloneObject.transform.localScale = Vector3.one;
						SetLayer(tutorialparent.transform, dataPonit1.IsThisSpell() ? NtTutorialMgr.BattleLayer : NtTutorialMgr.TutorialLayer);

						result.mBindingObj = cloneObject;
						result.mBindingParentObj = tutorialparent;
						// The clone stays hidden until StatToShowTutorialUI activates it and its
						// parent.
						cloneObject.SetActive(false);
					}
					else
					{
						GameObject emptyObj = new GameObject(NtTutorialGameObjectName);
						emptyObj.transform.parent = originalObj.transform;
						SetLayer(emptyObj.transform, dataPonit1.IsThisSpell() ? BattleLayer : TutorialLayer);

						// The anchor's scale undoes the original's total scale relative to half
						// the root height. Example: activeHeight 1024 gives 512; a total scale of
						// 2/512 gives tempScale 2, so usingScale 0.5 is applied. A total scale of
						// 1/512 gives 1, which falls to the else branch and uses scaleDefinitenum,
						// here 1.
						Vector3 tempScale = Vector3.one;
						for (Transform trans = originalObj.transform; trans != null; trans = trans.parent)
						{
							Vector3 selfScale = trans.localScale;
							tempScale = new Vector3(tempScale.x * selfScale.x,
								tempScale.y * selfScale.y, tempScale.z * selfScale.z);
						}
						float screenHeight = 512;
						float scaleDefinitenum = 1f;
						UIRoot uiRoot = NGUITools.FindInParents<UIRoot>(originalObj);
						if (uiRoot != null)
						{
							screenHeight = uiRoot.activeHeight / 2;
							scaleDefinitenum = screenHeight / 512f;
						}

						tempScale = tempScale * screenHeight;
						Vector3 usingScale = new Vector3(1 / tempScale.x, 1 / tempScale.y, 1 / tempScale.z);
						// Only the x component picks the branch; the else branch keeps the sign of
						// each negative axis of tempScale on the uniform scale.
						if (usingScale.x < 1)
						{
							emptyObj.transform.localScale = usingScale;
						}
						else
						{
							emptyObj.transform.localScale = Vector3.one * scaleDefinitenum;
							if (tempScale.x < 0 || tempScale.y < 0 || tempScale.z < 0)
							{
								Vector3 currentScale = emptyObj.transform.localScale;
								Vector3 scaleSigns = new Vector3(tempScale.x < 0 ? -1 : 1, tempScale.y < 0 ? -1 : 1, tempScale.z < 0 ? -1 : 1);
								emptyObj.transform.localScale = new Vector3(currentScale.x * scaleSigns.x, currentScale.y * scaleSigns.y, currentScale.z * scaleSigns.z);
							}
						}
						emptyObj.transform.position = originalObj.transform.position;
						// A non-zero RotationX or RotationY from the data wins; otherwise the
						// original's local rotation is negated, and an unrotated original gives
						// zero.
						if (dataPonit1.RotationX != 0 || dataPonit1.RotationY != 0)
						{
							emptyObj.transform.localEulerAngles = new Vector3(dataPonit1.RotationX, dataPonit1.RotationY, 0);
						}
						else
						{
							Vector3 localEularAngle = originalObj.transform.localEulerAngles;
							if (localEularAngle.x != 0 || localEularAngle.y != 0 || localEularAngle.z != 0)
							{
								emptyObj.transform.localEulerAngles = -1 * localEularAngle;
							}
							else
							{
								emptyObj.transform.localEulerAngles = Vector3.zero;
							}
						}
						result.mBindingObj = emptyObj;
					}
				}

				result.mDelayType = delaytype;
				result.mDelayTime = delaytime;
				result.mTutorialData = dataPonit1;
				// The coroutine handle is kept on the item so it can be stopped later, for example
				// through StopCorotineEx.
				result.mCreateUIAction = () =>
				{
					result.mCoroutine = StartCoroutine(StatToShowTutorialUI(result, dataPonit1));
				};

				// The item goes into the caller's queue, not mQueue; nothing is shown until that
				// queue is passed to StartToShow.
				curQueQue.Enqueue(result);
				return result;
			}

			return null;
		}

		/// <summary>
		/// The source is deactivated while it is copied, so the clone is created inactive and its
		/// iTweens are destroyed before they ever run. The source is then reactivated, which leaves
		/// it active even if it was inactive before the call. The clone becomes a sibling at the
		/// source's position with unit scale.
		/// </summary>
		public GameObject CloneObject(GameObject rootObj)
		{
			NewToutrialObj();
			if (rootObj == null)
			{
				return null;
			}
			rootObj.SetActive(false);
			GameObject newObj = GameObject.Instantiate(rootObj) as GameObject;
			iTween[] AllTweenList = newObj.GetComponentsInChildren<iTween>();
			if (AllTweenList != null) { for (var i = 0; i < AllTweenList.Length; ++i) { DestroyImmediate(AllTweenList[i]); } }
			rootObj.SetActive(true);
			newObj.SetActive(true);
			newObj.transform.parent = rootObj.transform.parent;
			newObj.transform.localScale = Vector3.one;
			newObj.transform.position = rootObj.transform.position;

			return newObj;
		}

		public void SetCameraDepth(int depth)
		{
			mCamera.depth = depth;
		}


		/// <summary>
		/// Sets the layer on trans and, recursively, on every descendant; a null transform does
		/// nothing.
		/// </summary>
		public void SetLayer(Transform trans, int layer)
		{
			if (trans == null)
			{
				return;
			}
			trans.gameObject.layer = layer;
			for (int i = 0; i < trans.childCount; ++i)
			{
				Transform tempT = trans.GetChild(i);
				SetLayer(tempT, layer);
			}
		}

		/// <summary>
		/// Stops the coroutine and clears the caller's reference through ref, so repeated calls do
		/// nothing.
		/// </summary>
		public void StopCorotineEx(ref Coroutine co)
		{
			if (co != null)
			{
				StopCoroutine(co);
				co = null;
			}
		}


		/// <summary>
		/// Does not check for duplicates; an item added twice is kept twice.
		/// </summary>
		public void AddToList(NtTutorialItemInfo peek)
		{
			lock (mImmedialyList)
			{
                mImmedialyList.Add(peek);
            }
        }

        
        /// <summary>
        /// Retires at most one item per call, namely the first one that is both created and
        /// finished. Returning right after Remove keeps the loop from running on a list that just
        /// changed.
        /// </summary>
        public void CheckHasFinish()
		{
			lock (mImmedialyList)
			{
                if (mImmedialyList.Count > 0)
                {
                    for (int i = 0; i < mImmedialyList.Count; ++i)
                    {
                        NtTutorialItemInfo del = mImmedialyList[i];
                        if (del != null)
                        {
                            if (del.isCreateFinish)
                            {
                                if (del.isFinished())
                                {
                                    del.AutoNoneForceClear();
                                    del.OnFinished();
                                    mImmedialyList.Remove(del);
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Drains the given queue into mQueue, keeping its order, and records each item in
        /// mTempQuene for cleanup. It then restarts the timeout; items already waiting in mQueue
        /// stay ahead of the new ones.
        /// </summary>
        public void StartToShow(Queue<NtTutorialItemInfo> queue)
		{
			lock (mQueue)
            {
                while (queue.Count > 0)
                {
                    NtTutorialItemInfo ni = queue.Dequeue();
                    mQueue.Enqueue(ni);
                    //用于结束时容错处理
                    mTempQuene.Enqueue(ni);
                }
            }
            //整体开启限时
            AccumulateTime = 0;
            isDirty = true;
        }

		/// <summary>
		/// Removes the head without calling any cleanup on it; the callers do that themselves when
		/// needed.
		/// </summary>
		void OnCheckDequeuqe()
		{
			if (mQueue.Count > 0)
			{
				mQueue.Dequeue();
			}
		}

		/// <summary>
		/// Only the head of mQueue is handled each frame. Run is called once and the start time is
		/// recorded. A null head is dequeued.
		/// </summary>
		private void Update()
		{
			lock (mQueue)
			{
                if (mQueue.Count > 0)
                {
                    //dequeue 之后会顶替上信息，通过一些时间间隔来确保准备就绪
                    NtTutorialItemInfo ni = mQueue.Peek();
                    if (ni != null)
                    {
                        if (!ni.isStart)
                        {
                            ni.Run();
                            ni.isStart = true;
                            ni.mStartTime = Time.realtimeSinceStartup;
                        }
                        //是否是立即显示
                        if (ni.mIsImmediatelyShow)
                        {
                            // An immediate item leaves the queue once gap_time has passed, even if
                            // its UI is still being built; from then on CheckHasFinish handles it.
                            if (Time.realtimeSinceStartup - ni.mStartTime >= ni.mTutorialData.gap_time)
                            {
                                //这是里面有内容需要立即操作
                                AddToList(ni);
                                OnCheckDequeuqe();
                            }
                        }
                        else
                        {
                            if (ni.isCreateFinish)
                            {
                                if (ni.isFinished())
                                {
                                    // A normal item needs its UI built, needs to be finished, and
                                    // needs gap_time since it started. Example: started at 10.0
                                    // with gap_time 1.5 and finished at 10.4, it is retired at
                                    // 11.5.
                                    if (Time.realtimeSinceStartup - ni.mStartTime >= ni.mTutorialData.gap_time)
                                    {
                                        ni.AutoNoneForceClear();
                                        ni.OnFinished();
                                        OnCheckDequeuqe();
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        OnCheckDequeuqe();
                    }
                }
            }
            // Runs every frame, outside the queue lock, so immediate items are checked while the
            // queue keeps moving.
            CheckHasFinish();

            if (isDirty)
            {
                AccumulateTime += Time.deltaTime;
                // Once 6000 accumulated seconds pass after StartToShow, the whole tutorial is
                // cleared no matter what state it is in.
                if (AccumulateTime >= DefaultMaxSize)
                {
                    ClearLastTutorials();
                    isDirty = false;
                    AccumulateTime = 0;
                }
            }
        }
	}
}
