/*
 * Maintains a scrolling chat log. Every received message is kept in ChatAllLogList, and
 * ChatVisibleLogList is derived from it. The assets those messages and the stamps need are loaded,
 * and a recycled pool of at most SCROLL_OBJECT_NUM plates is fed through a variable-height wrap
 * content. Init must run first. CreateChatLogView then builds the view once its assets finish
 * loading, and AddChatLogView later appends newer pages or prepends older ones. Each plate's
 * height is measured on a hidden dummy plate before the wrap content lays the items out. While
 * registered ChatOpenCloseAnimation panels move, LateUpdate shrinks the panel clip region and, in
 * follow mode, shifts the scroll panel so the bottom messages stay visible.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Cute;
using static Cute.Toolbox;

namespace Wizard
{
	public class ChatLogUI : MonoBehaviour
	{
		/// <summary>
		/// Sentinel meaning no unread marker; ResetScrollDefaultPosition then falls back to the
		/// newest message.
		/// </summary>
		public const int INVALID_UNREAD_MESSAGE_ID = -1;

		/// <summary>
		/// Size of the recycled plate pool given to the wrap content; no more plates are created
		/// than there are visible logs.
		/// </summary>
		public const int SCROLL_OBJECT_NUM = 10;

		/// <summary>
		/// Extra height added to every measured plate, so a plate measured at 80 occupies 90 in the
		/// wrap content.
		/// </summary>
		private const int SCROLL_OBJECT_MARGIN = 10;

		[SerializeField]
		private UIButton _buttonToNewMessage = null;

		[SerializeField]
		private UIScrollView _scrollView = null;

		[SerializeField]
		private UIWrapVariableContentVertical _wrapVariableContent = null;

		[SerializeField]
		private UIScrollBarWrapContent _scrollBarWrapContent = null;

		[SerializeField]
		private WrapVariableContentsScrollBarSize _wrapContentScrollBarSize = null;

		private UIPanel _panelScrollView = null;

		/// <summary>
		/// Clip region centre and height captured in CreateChatLogView;
		/// UpdateLogViewSizeDependAnimation recomputes from these each frame, so changes never
		/// accumulate.
		/// </summary>
		private float _startBaseClipRegionY = 0.0f;

		private float _startBaseClipRegionW = 0.0f;

		private List<ChatLogPlate> _plateList = new List<ChatLogPlate>();

		private ChatLogPlate _logPlateOriginal = null;

		/// <summary>
		/// Hidden plate used only to measure heights; GetHeightPlateSize creates it lazily, and it
		/// is never placed in the list.
		/// </summary>
		private ChatLogPlate _logPlateForSizeCalcDummyObject = null;

		[SerializeField]
		private ChatDeckView _chatDeckView = null;

		/// <summary>
		/// Asset paths whose load has completed. They are used to skip reloads, to answer plates
		/// through IsLoadedResources, and to release everything in UnloadResources.
		/// </summary>
		private List<string> _loadedResourceList = new List<string>();

		/// <summary>
		/// Set only after the first build finishes, so the oldest-log callback does not fire during
		/// the initial plate layout.
		/// </summary>
		private bool _isCreateFinish = false;

		private System.Action _onInitializeOldestLog = null;

		private IChatSettings _chatSettings = null;

		private ChatConnectController _chatConnectController = null;

		private List<int> _stampList = null;

		public bool IsEnableUpdateUI { get; private set; } = false;



		//--------------------------------
		/*
		 * ログ関連
		 */
		//--------------------------------

		public List<ChatMessageInfo> ChatVisibleLogList { get; private set; } = new List<ChatMessageInfo>();
		public List<ChatMessageInfo> ChatAllLogList { get; private set; } = new List<ChatMessageInfo>();

		/// <summary>
		/// Message id that gets the unread marker, both on its plate and in height measurement.
		/// </summary>
		private int _unreadMessageId = INVALID_UNREAD_MESSAGE_ID;

		/// <summary>
		/// Previous unread id whose plate must be re-measured in SetEnableUpdateUI, since its
		/// height changed when the marker moved.
		/// </summary>
		private int _oldUnreadMessageId = INVALID_UNREAD_MESSAGE_ID;
		

		
		//--------------------------------
		/*
		 * デッキ表示パーツ関連
		 */
		//--------------------------------

		private float _scrollViewBasePosY = 0f;

		/// <summary>
		/// Input panels whose movement resizes the log view; an entry stays until it is both
		/// stopped and closed.
		/// </summary>
		private List<ChatOpenCloseAnimation> _dependOpenCloseAnimationList = new List<ChatOpenCloseAnimation>();

		/// <summary>
		/// Whether the scroll panel rises with the panels so the bottom messages stay in view;
		/// decided when a panel animation starts from rest.
		/// </summary>
		private bool _isFollowingAnimation = false;

		private Coroutine _bottomScrollViewAnimationCoroutin = null;

		/// <summary>
		/// Eased distance that follow mode adds on top of the panel height to bring the bottom item
		/// to the scroll bottom.
		/// </summary>
		private float _bottomScrollViewAnimationDistance = 0f;


		/// <summary>
		/// Must run before CreateChatLogView, which reads the stamp list, and before any plate is
		/// created, since plates receive the settings, controller and PartsForPlate set here. The
		/// deck view gets CloseChatLogContent so it can report a message whose content should close
		/// and be re-measured.
		/// </summary>
		public void Init(IChatSettings chatSettings, ChatConnectController chatConnectController, List<int> stampList)
		{
			_chatSettings = chatSettings;
			_chatConnectController = chatConnectController;
			_stampList = stampList;

			_logPlateOriginal = chatSettings.PrefabChatLogPlate;

			_chatDeckView.Init(chatSettings.ApiSettings, chatConnectController, CloseChatLogContent);
			_partsForPlate = new PartsForPlate(_chatDeckView);
		}



		//--------------------------------
		/*
		 * チャットログ欄管理関連
		 */
		//--------------------------------

		public void ShowDeckViewByDeckLog(ChatMessageInfo.DeckLogData deckLogData, Action onOpen = null, Action onClose = null, Action<Format, Dictionary<Format, List<ChatMessageInfo.DeckLogData>>> onDeleteDeckSuccess = null)
		{
			this._chatDeckView.ShowDeckViewByDeckLog(deckLogData, onOpen, onClose, onDeleteDeckSuccess);
		}
		
		public void ShowDeckViewByDeckData(DeckData deck, Action onOpen, Action onClose, bool isActiveRedButton, bool isActiveDeckIntroductionObj)
		{
			this._chatDeckView.ShowDeckViewByDeckData(deck, onOpen, onClose, isActiveRedButton, isActiveDeckIntroductionObj);
		}

		public void CloseDeckView()
		{
			this._chatDeckView.CloseDeckView();
		}

		public bool IsShowDeckView()
		{
			return this._chatDeckView.IsShowDeckCardView();
		}

		/// <summary>
		/// Builds the log once. It stores the callbacks and unread id, adds the initial messages as
		/// older history, then loads each missing message asset plus the stamp assets. Only after
		/// that load completes does it create the plates, scroll, call onFinCallBack and set
		/// _isCreateFinish.
		/// </summary>
		public void CreateChatLogView(List<ChatMessageInfo> messageList, Action onInitializeOldestLog, Action onFinCallBack, int unreadMessageId = INVALID_UNREAD_MESSAGE_ID)
		{
			_onInitializeOldestLog = onInitializeOldestLog;

			_panelScrollView = this._scrollView.GetComponent<UIPanel>();
			// The starting clip region is the reference that the input-panel resizing subtracts
			// from.
			var clipRegion = this._panelScrollView.baseClipRegion;
			this._startBaseClipRegionY = clipRegion.y;
			this._startBaseClipRegionW = clipRegion.w;

			this._buttonToNewMessage.onClick.Clear();
			this._buttonToNewMessage.onClick.Add(new EventDelegate(() => {
				MoveNewMessagePosition();
			}));
			this._buttonToNewMessage.gameObject.SetActive(false);

			this._unreadMessageId = unreadMessageId;


			AddChatLogInfo(messageList, Chat.eRequestDirection.OLD);
			var resourcePathList = GetChatLogAssetPathList(ChatVisibleLogList);
			for (int i = 0; i < this._stampList.Count; i++)
			{
				var path = Cute.Toolbox.ResourcesManager.GetAssetTypePath(_stampList[i].ToString(), Cute.ResourcesManager.AssetLoadPathType.Stamp, false);
				resourcePathList.Add(path);
			}

			LoadResources(resourcePathList, () => {
				CreateScrollView(ChatVisibleLogList);

				ResetScrollDefaultPosition(unreadMessageId);

				onFinCallBack.Call();
				this._isCreateFinish = true;
			});
		}

		public void CloseChatLogView()
		{
			UnloadResources();
		}

		/// <summary>
		/// スクロールの初期位置にセットする
		/// </summary>
		/// <param name="unreadMessageId"></param>
		public void ResetScrollDefaultPosition(int unreadMessageId = INVALID_UNREAD_MESSAGE_ID)
		{
			//デフォルトは最新のメッセージに飛ぶ
			int moveIndex = Mathf.Max(ChatVisibleLogList.Count - 1, 0);
			
			//未読が一定数超えたら、未読位置に移動する
			if(unreadMessageId != INVALID_UNREAD_MESSAGE_ID)
			{
				// A missing unread id keeps the newest index. Example: with five visible logs and
				// the unread id at index 2 the view moves to 2; if the id is absent it moves to 4,
				// and an empty log moves to 0.
				var unreadIndex = this.ChatVisibleLogList.FindIndex(log => log.MessageId == unreadMessageId);
				if(unreadIndex >= 0) moveIndex = unreadIndex;
			}
			this._wrapVariableContent.ResetScrollPositionByIndex(moveIndex);
		}


		/// <summary>
		/// Leaves the paused state once. It re-measures the plate that lost the unread marker while
		/// updates were off, then runs the scrollbar and wrap refresh that AddScrollPlate skipped.
		/// </summary>
		public void SetEnableUpdateUI()
		{
			if(this.IsEnableUpdateUI) return;
			this.IsEnableUpdateUI = true;

			if(_oldUnreadMessageId != INVALID_UNREAD_MESSAGE_ID)
			{
				UpdateChatLogSizeByIndex(this.ChatVisibleLogList.FindIndex(info => info.MessageId == _oldUnreadMessageId));
				_oldUnreadMessageId = INVALID_UNREAD_MESSAGE_ID;
			}

			_wrapContentScrollBarSize.ContentUpdate();
			_wrapVariableContent.WrapContent();
		}

		/// <summary>
		/// An empty page only invokes the callback; a page with no visible message updates the
		/// lists and then returns. Passing in_enableUpdateUI as false pauses the scrollbar and wrap
		/// refreshes until SetEnableUpdateUI.
		/// </summary>
		public void AddChatLogView(ChatInfo chatInfo, Chat.eRequestDirection eDirection, bool in_enableUpdateUI = true, System.Action onFinCallBack = null)
		{
			if(chatInfo.MessageList.Count <= 0)
			{
				onFinCallBack.Call();
				return;
			}
			
			AddChatLogInfo(chatInfo.MessageList, eDirection);

			//メッセージが1セットもない場合はメッセージ表示は行わず終了する
			if(chatInfo.VisibleMessageList.Count <= 0)
			{
				onFinCallBack.Call();
				return;
			}

			if(eDirection == Chat.eRequestDirection.NEW)
			{
				// When newer messages arrive as updates switch from enabled to paused, the unread
				// marker moves to the first new visible message, and the old id is kept for
				// re-measuring.
				if(IsEnableUpdateUI && !in_enableUpdateUI)
				{
					this._oldUnreadMessageId = this._unreadMessageId;
					this._unreadMessageId = chatInfo.VisibleMessageList[0].MessageId;
				}
			}
			this.IsEnableUpdateUI = in_enableUpdateUI;

			// Read before plates are added, so the auto-scroll reflects where the user was, not
			// the grown content.
			var isBottom = _wrapVariableContent.IsBottom();

			var resourcePathList = GetChatLogAssetPathList(chatInfo.VisibleMessageList);
			// The load is started without waiting; plates are added at once and can check
			// completion through IsLoadedResources.
			LoadResources(resourcePathList);

			AddScrollPlate(chatInfo.VisibleMessageList, eDirection);

			//末尾にいた場合は新着メッセージまで移動する
			if(eDirection == Chat.eRequestDirection.NEW & (isBottom==true) )
			{
				// The jump to the newest message happens only for newer pages, only when the view
				// was already at the bottom, and only while updates are enabled.
				if (IsEnableUpdateUI)
				{
					MoveNewMessagePosition();
				}
			}

			onFinCallBack.Call();
		}

		public void MoveNewMessagePosition()
		{
			if(!this._wrapVariableContent.IsScrollEnableSize()) return;
			
			//一番新しい位置に移動する
			_wrapVariableContent.ResetScrollPositionBottomEasing();
		}



		/// <summary>
		/// 入力UIに合わせてログビューサイズを変更する
		/// </summary>
		public void ChangeLogViewSizeByInputUIAnimation(ChatOpenCloseAnimation sendUIAnimation)
		{
			// The scrollbar and new-message button stay hidden while panels animate;
			// UpdateLogViewSizeDependAnimation re-enables the scrollbar once the list empties.
			this._scrollBarWrapContent.gameObject.SetActive(false);
			this._buttonToNewMessage.gameObject.SetActive(false);
			
			if(!this._dependOpenCloseAnimationList.Contains(sendUIAnimation))
			{
				this._dependOpenCloseAnimationList.Add(sendUIAnimation);
			}
			
			//リストが全て開いた/閉じた状態なら、ログビュー開始
			if(this._dependOpenCloseAnimationList.All(x => x.IsAnimationStartFromOpenedOrClosed))
			{
				// Resizing starts only when every registered panel has just left a resting state,
				// so follow mode and the base position are decided from a settled layout.
				this._isFollowingAnimation = IsEnableFollowAnimation();

				float animationHeight = this._isFollowingAnimation ? GetDependOpenCloseAnimationHeight() : 0f;
				// Subtracting the current panel height gives the position with no panel open, so
				// LateUpdate can add the live height back each frame.
				this._scrollViewBasePosY = this._scrollView.transform.localPosition.y - animationHeight;
				
				if (this._isFollowingAnimation && this._bottomScrollViewAnimationCoroutin == null)
				{
					this._bottomScrollViewAnimationCoroutin = StartCoroutine(CalcHeightBottomScrollViewAnimation());
				}
			}
		}

		
		/// <summary>
		/// Eases the follow distance from 0 to the gap between the bottom item and the scroll
		/// bottom, over the longest registered animation time. It then sets the exact distance and
		/// clears the handle so a later animation can start a new run.
		/// </summary>
		private IEnumerator CalcHeightBottomScrollViewAnimation()
		{
			var distance = this._wrapVariableContent.GetDistanceBetweenBottomItemAndScrollBottomPos();
			float animationTime = this._dependOpenCloseAnimationList.Max(x => x.AnimationTime);
			
			this._bottomScrollViewAnimationDistance = 0f;
			var easing = new CustomEasing(CustomEasing.eType.outQuad, 0f, distance, animationTime);
			while(easing.IsMoving == true)
			{
				this._bottomScrollViewAnimationDistance = easing.GetCurVal(Time.deltaTime);
				yield return null;
			}
			this._bottomScrollViewAnimationDistance = distance;
			
			this._bottomScrollViewAnimationCoroutin = null;
		}


		private void CloseChatLogContent(int messageId)
		{
			int index = this.ChatVisibleLogList.FindIndex(log => log.MessageId == messageId);
			if(index < 0) return;
			
			this.ChatVisibleLogList[index].CloseContent();
			this.UpdateChatLogSizeByIndex(index);
		}


		/// <summary>
		/// UI入力に合わせてログビューサイズを変更する
		/// </summary>
		private void UpdateChatLogSizeByIndex(int index)
		{
			// A negative index, as FindIndex returns on a miss, is ignored.
			if(index < 0 || this.ChatVisibleLogList.Count < index)
			{
				return;
			}

			var updateHeight = GetHeightPlateSize(this.ChatVisibleLogList[index]);
			this._wrapVariableContent.UpdateItemSize(index, updateHeight);
			this._wrapContentScrollBarSize.ContentUpdate();
		}


		/// <summary>
		/// 下辺に依存した演出が有効か？
		/// </summary>
		private bool IsEnableFollowAnimation()
		{
			// Follow mode needs content taller than the panel, the view at the bottom, and at
			// least as much content hidden above as the panels will cover.
			if(!this._wrapVariableContent.IsScrollEnableSize()) return false;
			if(!this._wrapVariableContent.IsBottom()) return false;
			if(this._wrapVariableContent.TopOverflowItemSize() < GetDependOpenCloseAnimationHeight()) return false;
			return true;
		}


		/// <summary>
		/// 有効なUIポジションの中で最も上にあるポジションを取得する
		/// </summary>
		private float GetDependOpenCloseAnimationHeight()
		{
			// Returns the tallest contribution: a moving panel uses its live height, an open one
			// its full open height, and a closed one 0. Example: one panel open at 120 and one
			// moving at 40 give 120.
			var maxHeight = 0f;
			foreach(var animation in this._dependOpenCloseAnimationList)
			{
				float curHeight = maxHeight;
				
				if (animation.IsMoving == true)	//動いているUIはアニメーションの高さを反映するpos利用
				{
					curHeight = animation.CurrentPosHeight;
				}
				else if (animation.IsOpen == true)	//完全に開いているUIは最大のpos高さを使う
				{
					curHeight = animation.OpenHeight;
				}
				else //完全に閉じているUIはサイズは0を使う
				{
					curHeight = 0f;
				}

				maxHeight = Mathf.Max(maxHeight, curHeight);
			}

			return maxHeight;
		}

		private void Update()
		{
			UpdateButtonToNewMessage();
		}

		private void UpdateButtonToNewMessage()
		{
			if(!this.IsEnableUpdateUI) return;
			// An opened panel stays in the list, so the button stays hidden until every panel has
			// closed and been removed.
			if(this._dependOpenCloseAnimationList.Count > 0) return;

			this._buttonToNewMessage.gameObject.SetActive(!this._wrapVariableContent.IsBottom());
		}
		
		private void LateUpdate()
		{
			if(IsUpdateLogViewSize())
			{
				UpdateLogViewSizeDependAnimation();
			}
		}


		/// <summary>
		/// 依存情報から各コンポーネントの描画位置、サイズを更新するか？
		/// </summary>
		private bool IsUpdateLogViewSize()
		{
			// Runs while any panel moves or sits closed; closed panels still need one pass so they
			// get removed.
			return this._dependOpenCloseAnimationList.Any(x => x.IsMoving || !x.IsOpen);
		}

		/// <summary>
		/// 送信UIとスクロールUIの基表示モード管理
		/// </summary>
		private void UpdateLogViewSizeDependAnimation()
		{
			// Keeps the clip top fixed while raising its bottom edge by the panel height. Example:
			// a start centre of 0 and height of 600 with a 100-high panel give centre 50 and
			// height 500, so the bottom moves from -300 to -200 and the top stays at 300.
			float animationHeight = GetDependOpenCloseAnimationHeight();
			var panelClipRegion = this._panelScrollView.baseClipRegion;
			panelClipRegion.y = this._startBaseClipRegionY + animationHeight*0.5f;
			panelClipRegion.w = this._startBaseClipRegionW - animationHeight;
			this._panelScrollView.baseClipRegion = panelClipRegion;

			// Without follow mode the panel stays at the base position; with it, the panel rises
			// by the panel height plus the eased bottom distance.
			float newPos = this._scrollViewBasePosY;
			if(this._isFollowingAnimation != false) newPos += (animationHeight + this._bottomScrollViewAnimationDistance);
			_wrapVariableContent.MoveScrollPanel(newPos);

			//止まっている演出を削除
			this._dependOpenCloseAnimationList.RemoveAll(x => !x.IsMoving && !x.IsOpen);

			//演出が有効、かつ、表示できる量のスクロールの場合のみスクロールバーを有効にする
			this._scrollBarWrapContent.gameObject.SetActive(this._dependOpenCloseAnimationList.Count == 0 && _wrapVariableContent.IsScrollEnableSize());
		}


		/// <summary>
		/// ログ情報リストを更新する
		/// </summary>
		/// <param name="addChatLogList"></param>
		private void AddChatLogInfo(List<ChatMessageInfo> addChatLogList, Chat.eRequestDirection eDirection)
		{
			// Older messages are inserted at the front from last to first, which keeps their
			// order. Example: adding [a, b] to [c] gives [b, c], then [a, b, c].
			// ChatVisibleLogList is then replaced by a new list, so references taken earlier no
			// longer follow changes.
			if(eDirection == Chat.eRequestDirection.OLD)
			{
				for (int i = addChatLogList.Count - 1; i >= 0; i--)
				{
					this.ChatAllLogList.Insert(0, addChatLogList[i]);
				}
			}
			else
			{
				this.ChatAllLogList.AddRange(addChatLogList);
			}

			//チャットログのトリム処理
			this.ChatVisibleLogList = ChatAllLogList.Where(log => log.IsVisibleMessage == true).ToList();
		}


		/// <summary>
		/// Collects each log's paths, removes duplicates and drops those already loaded. Paths
		/// still loading are not yet recorded, so they can be requested again.
		/// </summary>
		private List<string> GetChatLogAssetPathList(List<ChatMessageInfo> logList)
		{
			List<string>	tmpResoucePathList	= new List<string>();
			List<string>	newResoucePathList	= new List<string>();

			// リソース取得
			for(int i = 0;i < logList.Count;i ++)
			{
				tmpResoucePathList.AddRange( logList[ i ].GetResourcePathList() );
			}

			// それぞれ重複しているもしているものを削除して、まだ読み込んでいないリソースに対するパスのみ配列に詰める
			tmpResoucePathList = tmpResoucePathList.Distinct().ToList();
			for(int i = 0;i < tmpResoucePathList.Count;i ++)
			{
				string resourceName = tmpResoucePathList[i];
				if(_loadedResourceList.Contains(resourceName)) continue;
				
				newResoucePathList.Add(resourceName);
			}

			return newResoucePathList;
		}



		/// <summary>
		/// An empty list runs the callback at once. Otherwise the group load runs as a coroutine on
		/// the UIManager instance, and the paths are recorded as loaded only when it completes.
		/// </summary>
		private void LoadResources(List<string> resourcePathList, System.Action callBack = null)
		{
			if(resourcePathList.Count <= 0)
			{
				callBack.Call();
				return;
			}

			UIManager.GetInstance().StartCoroutine(Cute.Toolbox.ResourcesManager.LoadAssetGroupAsync(resourcePathList, () => {
				this._loadedResourceList.AddRange(resourcePathList);
				callBack.Call();
			}, true));
		}

		private void CreateScrollView(List<ChatMessageInfo> addChatLogList)
		{
			this._wrapVariableContent.gameObject.SetActive(false);

			//0件であってもスクロールバーは有効化
			_scrollBarWrapContent.m_WrapContents = _wrapVariableContent;
			this._scrollBarWrapContent.gameObject.SetActive(true);
			this._scrollView.gameObject.SetActive(true);
			
			this._wrapVariableContent.Init(SCROLL_OBJECT_NUM, 0, 0, OnInitializeItem);
			_wrapVariableContent.gameObject.SetActive(true);

			// With no visible log no plates are created; they are first made by a later
			// AddScrollPlate call with content.
			if(ChatVisibleLogList.Count > 0)
			{
				AddScrollPlate(addChatLogList, Chat.eRequestDirection.OLD);
			}
		}

		private PartsForPlate _partsForPlate = null;

		public class PartsForPlate
		{
			public ChatDeckView DeckView { get; private set; } = null;
			
			public PartsForPlate(ChatDeckView chatDeckView)
			{
				this.DeckView     = chatDeckView;
			}
		}

		/// <summary>
		/// Measures each new message and registers the heights with the wrap content, at the end
		/// for newer pages or the front for older ones. It then grows the pool if it is below
		/// SCROLL_OBJECT_NUM.
		/// </summary>
		private void AddScrollPlate(List<ChatMessageInfo> addChatLogList, Chat.eRequestDirection eDirection)
		{
			var updateItemSizeList = new List<int>();
			foreach(var log in addChatLogList)
			{
				var totalItemSize = GetHeightPlateSize(log);
				// Messages measuring zero are not registered.
				if(totalItemSize>0) updateItemSizeList.Add(totalItemSize);
			}
			_wrapVariableContent.AddItemList(updateItemSizeList, eDirection == Chat.eRequestDirection.NEW);


			//上限まで生成されていない場合は、追加する
			if(_plateList.Count < SCROLL_OBJECT_NUM)
			{
				this._wrapVariableContent.enabled = true;
				// Example: 3 existing plates and 15 visible logs create plates 3 to 9, filling the
				// pool to 10; with 4 visible logs only one more plate is created.
				for (int i = _plateList.Count; i < ChatVisibleLogList.Count; i++)
				{
					if(i >= SCROLL_OBJECT_NUM) break;
					
					var createdLogPlate = CreateLogPlate(this._wrapVariableContent.gameObject);
					this._plateList.Add(createdLogPlate);
				}
			
				//WrapContentが機能するように再度、表示にする
				foreach (var logPlate in _plateList)
				{
					logPlate.gameObject.SetActive(true);
				}

				this._wrapVariableContent.SortBasedOnScrollMovement();

				//パネルの方に足りずにスクロールできていない場合は、スクロールするように更新する。
				if(!this._wrapVariableContent.IsScrollEnableSize())
				{
					_scrollView.ResetPosition();
				}
			}
			
			// While updates are paused, this refresh is left for SetEnableUpdateUI.
			if(IsEnableUpdateUI)
			{
				this._wrapContentScrollBarSize.ContentUpdate();
				this._wrapVariableContent.WrapContent();
			}
		}

		private int GetHeightPlateSize(ChatMessageInfo logInfo)
		{
			//判定用のダミープレートを作成する
			if(_logPlateForSizeCalcDummyObject == null)
			{
				_logPlateForSizeCalcDummyObject = CreateLogPlate(this.gameObject);
				_logPlateForSizeCalcDummyObject.gameObject.SetActive(false);
			}
			// The unread flag is passed because the marker changes the plate height.
			return this._logPlateForSizeCalcDummyObject.GetHeightSize(logInfo, logInfo.MessageId == _unreadMessageId) + SCROLL_OBJECT_MARGIN;
		}

		private ChatLogPlate CreateLogPlate(GameObject rootObj)
		{
			// Each plate gets IsLoadedResources so it can tell whether its assets have finished
			// loading.
			var logPlate = NGUITools.AddChild(rootObj, _logPlateOriginal.gameObject).GetComponent<ChatLogPlate>();
			logPlate.Init(this._chatSettings, _chatConnectController, _partsForPlate, IsLoadedResources);
			return logPlate;
		}

		/// <summary>
		/// 生成コールバック
		/// </summary>
		private void OnInitializeItem(GameObject go, int wrapIndex, int realIndex)
		{
			// Negating realIndex maps 0 to the oldest visible log and -3 to the fourth. Any index
			// outside the log hides the recycled object.
			int index = -realIndex;
			
			//ログ生成範囲を超えている場合は非表示
			if (index >= this.ChatVisibleLogList.Count || index < 0)
			{
				go.SetActive(false);
			}
			else
			{
				go.SetActive(true);
				
				var chatMessageInfo = this.ChatVisibleLogList[index];
				var plate = go.GetComponent<ChatLogPlate>();
				plate.SetData(chatMessageInfo, (chatMessageInfo.MessageId == this._unreadMessageId));
				
				// Reaching the oldest loaded log after the first build invokes the callback given
				// to CreateChatLogView.
				if(index == 0 && this._isCreateFinish == true)
				{
					this._onInitializeOldestLog.Call();
				}
			}
		}

		private void OnDestroy()
		{
			UnloadResources();
		}


		/// <summary>
		/// True only when every requested path has finished loading; an empty list returns true.
		/// </summary>
		private bool IsLoadedResources(List<string> checkResourceList)
		{
			for (int i = 0; i < checkResourceList.Count; i++)
			{
				if(!_loadedResourceList.Contains(checkResourceList[i])) return false;
			}

			return true;
		}

		/// <summary>
		/// Called both on close and on destroy; clearing the list means a second call passes an
		/// empty list.
		/// </summary>
		private void UnloadResources()
		{
			if(_loadedResourceList != null)
			{
				Cute.Toolbox.ResourcesManager.RemoveAssetGroup(_loadedResourceList);
				_loadedResourceList.Clear();
			}
		}
	}
}
