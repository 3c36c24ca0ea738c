/*
 * Requests the friend list from the server and copies each entry into _playerList. It then loads
 * each friend's icon assets and fills a recycled UIWrapContent list. Icons for the first six
 * friends load in one batch before the list appears, and the rest go through a LoadQueue
 * afterwards. Tapping a row opens a share dialog, which is limited by a static five-second
 * interval. Confirming sends the card info text and the optionally typed message as two friend
 * messages. Update closes the parent DialogBase once both sends have set their flags. OnDestroy
 * drops queued loads and releases the recorded assets.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Cute;
using Wizard;
using Wizard.UIFriend;

public class NtHandleFriendDialog : MonoBehaviour
{
	//ロードの最初の数
	private const int LOAD_MIN = 6;
	//メッセージの送信間隔 (秒)
	private const float SEND_MESSAGE_INTERVAL = 5f;
	//ラストメッセージ送信時間
	private static float lastSendTime = 0f;

	//WrapContentのコンポーネント
	[SerializeField]
	protected UIWrapContent WrapContents;
	//WrapContentのサイズ変えるコンポーネント
	[SerializeField]
	protected WrapContentsScrollBarSize WrapScrollbarSize;
	//スクロールビューのオブジェクト
	[SerializeField]
	protected GameObject ScrollViewObject;
	//スクロールーのオブジェクト
	[SerializeField]
	protected GameObject ScrollBarObject;
	//スクロールの領域
	[SerializeField]
	protected GameObject ScrollAreaObject;
	//プレファブの共有
	[SerializeField]
	protected GameObject _shareDialogPrefab;

	//フレンドのデータのリスト
	protected List<Friend.PlayerData> _playerList = new List<Friend.PlayerData>();
	//ロードしたファイルのリスト
	protected List<string> _loadedList = new List<string>();
	//選ばれたフレンドのインデックス
	protected int _choicePlayerIndex;
	//フレンドのタッチのさせん
	private bool _enableTouch = true;
	//カードのメッセージ送ったフラグ
	private bool _isSendCardMsg;
	//リギュラーメッセージ送ったフラグ
	private bool _isSendNormalMsg;
	//リクエストするデータのListのキュー
	protected Dictionary<int, List<string>> _loadQueueDict = new Dictionary<int, List<string>>();
	//全員読み込むリスト
	protected List<string> _loadBookingList = new List<string>();
	//順次ロードで使用するキュー
	protected LoadQueue _loadQueue = new LoadQueue();
	//メッセージの送信文字文字コード最大長
	private const int MAX_SEND_LENGTH = 50;
	//カードを送る時メッセージ内容
	private string _shareCardInfo = "";

	//--------------------------------------------------------------------------
	public void Init()
	{
		// The list stays hidden until InitCoroutine has loaded the first batch and set up the wrap
		// content.
		ScrollViewObject.SetActive(false);
		UIPanel parentPanel = gameObject.transform.parent.GetComponent<UIPanel>();
		if (parentPanel != null)
		{
			// One above the parent panel so the list draws over it. Reading the parent panel
			// requires this object to have a parent transform.
			ScrollViewObject.GetComponent<UIPanel>().depth = parentPanel.depth + 1;
		}
		StartCoroutine(GetFriendTask());
	}

	//wrapコンテンツの作る
	private IEnumerator InitCoroutine()
	{
		//初期化
		_loadedList.Clear();
		_loadBookingList.Clear();
		_loadQueueDict.Clear();
		//作ったファイルのパス
		List<string> savedPath = new List<string>();

		// Collects each player's emblem, degree, rank and, when set, country icon paths. The rank
		// is padded to two digits, so 3 becomes "03". savedPath stops a path from being requested
		// twice when several friends share an icon.
		for (int i = 0; i < _playerList.Count; i++)
		{
			//プレイヤーのパスの生成
			string emblemPath = Toolbox.ResourcesManager.GetAssetTypePath(_playerList[i].EmblemId.ToString(), ResourcesManager.AssetLoadPathType.Emblem_S, false);
			//称号のパス
			string degreePath = Toolbox.ResourcesManager.GetAssetTypePath(_playerList[i].DegreeId.ToString(), ResourcesManager.AssetLoadPathType.Degree_S, false);
			//ランクのパス
			string rankPath = Toolbox.ResourcesManager.GetAssetTypePath(_playerList[i].Rank.ToString("00"), ResourcesManager.AssetLoadPathType.RankIcon_S, false);
			//国のパス
			string countryPath = null;
			if (!string.IsNullOrEmpty(_playerList[i].Country))
			{
				//作る必要があるか
				countryPath = Toolbox.ResourcesManager.GetAssetTypePath(_playerList[i].Country, ResourcesManager.AssetLoadPathType.Country_S, false);
			}
			else
			{
				countryPath = null;
			}

			List<string> loadItemList = new List<string>();

			if (!_loadedList.Contains(emblemPath) && !savedPath.Contains(emblemPath))
			{
				savedPath.Add(emblemPath);
				//生成
				loadItemList.Add(emblemPath);
			}

			if (!_loadedList.Contains(degreePath) && !savedPath.Contains(degreePath))
			{
				savedPath.Add(degreePath);
				loadItemList.Add(degreePath);
			}

			if (!_loadedList.Contains(rankPath) && !savedPath.Contains(rankPath))
			{
				savedPath.Add(rankPath);
				loadItemList.Add(rankPath);
			}

			if (countryPath != null && !_loadedList.Contains(countryPath) && !savedPath.Contains(countryPath))
			{
				savedPath.Add(countryPath);
				loadItemList.Add(countryPath);
			}

			// Players at indices 0 to 5 go into the single batch. From the seventh player on, each
			// player's list is queued under its index as a string, and the callback parses that
			// key back to find the list and record its paths as loaded.
			if (LOAD_MIN > i)
			{
				//読み込むアセットバンドルに追加
				_loadBookingList.AddRange(loadItemList);
			}
			else
			{
				//キューの順次ロードの追加
				LoadQueue.Callback callback = null;
				_loadQueueDict.Add(i, loadItemList);
				callback = (string id) =>
				{
					_loadedList.AddRange(_loadQueueDict[int.Parse(id)]);
				};
				_loadQueue.AddToLast(i.ToString(), loadItemList, null, callback);
			}
		}

		bool loadEndFlg = false;
		StartCoroutine(Toolbox.ResourcesManager.LoadAssetGroupAsync(_loadBookingList, () =>
			{
				//ロード完了コールバック
				loadEndFlg = true;
			},
			true
			));
		// Polls once per frame until the batch callback fires. Only then are the batch paths
		// recorded and the queue started, so rows for the first six players can find their icons.
		while (!loadEndFlg)
		{
			yield return null;
		}
		_loadedList.AddRange(_loadBookingList);

		//順次ロードの開始
		_loadQueue.StartLoad();

		ScrollViewObject.SetActive(true);
		//-------------------------------
		WrapContents.onInitializeItem = new UIWrapContent.OnInitializeItem(_OnInitializeItem);

		//フレンドリクエストのコンテンツ数分
		WrapContents.maxIndex = 0;
		ScrollBarObject.GetComponent<UIScrollBarWrapContent>().m_WrapContents = WrapContents;
		// Indices run from 0 down to -(Count-1), and _OnInitializeItem negates realIndex to get
		// the player index. With 5 players, minIndex is -4.
		WrapContents.minIndex = -(_playerList.Count - 1);
		WrapScrollbarSize.ContentUpdate();
		WrapContents.SortBasedOnScrollMovement();

		//スクロールバーと領域を画面に入る時は消す
		UIPanel panel = ScrollViewObject.GetComponent<UIPanel>();
		float wrapContentPanelHeight = _playerList.Count * WrapContents.itemSize;
		// For example, an itemSize of 100 and 4 players give 400. A panel 500 high shows them all,
		// so the scroll bar and its area are hidden.
		if (panel.height > wrapContentPanelHeight)
		{
			ScrollBarObject.SetActive(false);
			ScrollAreaObject.SetActive(false);
		}
		else
		{
			ScrollBarObject.SetActive(true);
			ScrollAreaObject.SetActive(true);
		}

		ScrollBarObject.GetComponent<UIScrollBar>().value = 0f;
		ScrollViewObject.GetComponent<UIScrollView>().ResetPosition();

		// Closes the loading indicator opened in GetFriendList.
		UIManager.GetInstance().closeInSceneCenterLoading(true, false);
	}
	//WrapContentのコンテンツに反映する
	protected void _OnInitializeItem(GameObject go, int wrapIndex, int realIndex)
	{
		int index = realIndex * -1;
		go.name = index.ToString();

		Transform[] wrapAllTransfomr = go.GetComponentsInChildren<Transform>(true);

		// Recycled items past either end of the data are fully hidden. Items that come back into
		// range are reactivated below.
		if (index >= _playerList.Count || index < 0)
		{
			//データを下回ったらオブジェクトを全部消す
			foreach (var transform in wrapAllTransfomr)
			{
				transform.gameObject.SetActive(false);
			}
			return;
		}

		foreach (var transform in wrapAllTransfomr)
		{
			transform.gameObject.SetActive(true);
		}

		//カラムのコンポーネントから関数をだして必要な情報を入れる
		var columComponent = go.transform.GetComponent<NtHandleFriendColum>();
		columComponent.SetPlayerData(_playerList[index], _loadedList);

		//カスタムのイベントトリガーの生成
		EventDelegate eventDelegate = new EventDelegate(this, "ShareFriendDialog");
		eventDelegate.parameters[0].value = index;

		//カラムのボタンを探す
		var columButtonEvent = go.GetComponent<NtHandleFriendColum>();
		//ボタンを探す
		UIButton button = columButtonEvent.ButtonObject;
		//一度全部消す
		button.onClick.Clear();
		//今回の関数の平等になる
		button.onClick.Add(eventDelegate);

		//一番下のカラムは必要ないので消す
		if (index + 1 == _playerList.Count)
		{
			columComponent.UnderLineObject.SetActive(false);
			return;
		}

		//線が無ければ有効化する
		columComponent.UnderLineObject.SetActive(true);
	}
	//GetFriendリクエスト
	public IEnumerator GetFriendTask()
	{
		InviteGetFriendListTask task = new InviteGetFriendListTask();

		task.SetParameter();
		// After the request, GetFriendList reads the list from Data.FriendInfo.
		yield return StartCoroutine(Toolbox.NetworkManager.Connect(task,
			GetFriendList
			, null
			, null));
	}
	//フレンドのデータ取得
	private void GetFriendList(NetworkTask.ResultCode in_ResultCode)
	{
		//フレンドのリスト数を再設定
		UIManager.GetInstance().createInSceneCenterLoading(false, false, true);

		_playerList.Clear();
		Friend.PlayerData playerData = new Friend.PlayerData();

		//リクエストの中にあるフレンドリストをもとに必要なデータを取得する
		foreach (var friend in Data.FriendInfo.data.friendList)
		{
			playerData.Copy(friend);
			playerData.TaskTime = Friend.UnixTimeToDateTime(Data.FriendInfo.servertime);

			_playerList.Add(playerData);
		}

		//カラムを順次初期化する
		StartCoroutine(InitCoroutine());
	}
	//タッチを無効にする
	public void DisableTouch()
	{
		// Nothing in this class sets _enableTouch back to true, so taps stay ignored for the life
		// of this object.
		_enableTouch = false;
	}
	//プレーヤーを共有するダイアログ
	protected void ShareFriendDialog(int inPlayerListIndex)
	{
		//タッチできないなら何もしない
		if (!_enableTouch)
		{
			return;
		}

		var SystemText = Data.SystemText;

		//送信時間チェック
		float intervalTime = Time.realtimeSinceStartup - lastSendTime;
		// For example, 2.3 seconds after the last card send, 2.7 seconds remain and the dialog
		// shows 3.
		if (intervalTime < SEND_MESSAGE_INTERVAL)
		{
			//送信可能時間になるまで
			UIManager.GetInstance().CreateConfirmationDialog(SystemText.Get("Nt_Friend_060", new string[] { Mathf.Ceil(SEND_MESSAGE_INTERVAL - intervalTime).ToString() }),
				  SystemText.Get("Nt_Friend_059"));

			return;
		}

		GameObject dialogBaseObject = Instantiate(_shareDialogPrefab);
		_choicePlayerIndex = inPlayerListIndex;

		NtShareCardToFriendDialog shareDialogClass = dialogBaseObject.GetComponent<NtShareCardToFriendDialog>();
		Friend.PlayerData friendData = _playerList[inPlayerListIndex];

		shareDialogClass.SetPlayerData(_loadedList, friendData);
		DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
		dialog.SetTitleLabel(Data.SystemText.Get("Nt_Friend_049"));
		dialog.SetObj(dialogBaseObject);
		dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_GrayBtn);
		dialog.SetButtonText(SystemText.Get("Nt_Friend_050"), SystemText.Get("Common_0005"));
		dialog.SetPanelDepth(2000);
		// Sends the card info with 3 as the last argument, then the typed text with 1. Each send
		// sets one of the flags that Update waits for.
		dialog.onPushButton1 = () =>
		{
			//共有するメッセージのコンテンツ作成
			FriendSendMsgTask sendCardTask = new FriendSendMsgTask();
			sendCardTask.SetParameter(
			 friendData.ViewerId,
			  _shareCardInfo,
			 _shareCardInfo,
			 3
			);
			//カードのメッセージを送信
			StartCoroutine(Toolbox.NetworkManager.Connect(sendCardTask,
				(NetworkTask.ResultCode resultCode) =>
				{
					UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Nt_Friend_054"), Data.SystemText.Get("Nt_Friend_053"), null, "");
					_isSendCardMsg = true;
					lastSendTime = Time.realtimeSinceStartup;
				}
				, null
				, null));

			//共有する時のメッセージ
			string sendMessage = shareDialogClass.GetInputString();

			//メッセージがあるなら送信
			if (!string.IsNullOrEmpty(sendMessage))
			{
				int regionCode = 0;
				int langType = 0;

				//文字が多かったら短くする
				if (sendMessage.Length > MAX_SEND_LENGTH)
				{
					sendMessage = sendMessage.Substring(0, MAX_SEND_LENGTH);
				}

				// ReviewWords receives the text and a callback that does the actual send. When it
				// returns false, a notice dialog opens and _isSendNormalMsg stays false, so Update
				// does not close the parent dialog.
				if (
					!EnvSDK.instance.ReviewWords(
						langType.ToString(), regionCode.ToString(), 0, sendMessage, (message) =>
						{
							if (sendMessage != string.Empty)
							{
								FriendSendMsgTask sendMessageTask = new FriendSendMsgTask();
								sendMessageTask.SetParameter(
								 friendData.ViewerId,
								  sendMessage,
								 sendMessage,
								 1
								);
								//メッセージを送信
								StartCoroutine(Toolbox.NetworkManager.Connect(sendMessageTask,
									(NetworkTask.ResultCode resultCode) =>
									{
										_isSendNormalMsg = true;
									}
									, null
									, null));
							}
						},
						true
						)
					)
				{
					//審査メッセージ
					DialogBase dialogBase = UIManager.GetInstance().CreateDialogClose(false);
					dialogBase.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
					dialogBase.SetTitleLabel(Wizard.Data.SystemText.Get("Nt_ChangeName_001"));
					dialogBase.SetText(Wizard.Data.SystemText.Get("Nt_Friend_034"));
					dialogBase.SetTextAlignment(NGUIText.Alignment.Center);
					dialogBase.SetPanelDepth(3000);
					dialogBase.SetSize(DialogBase.Size.S);
					return;
				}

			}
			else
			{
				//メッセージが無い場合送信済みとする
				_isSendNormalMsg = true;
			}
		};
		dialog.onPushButton2 = () =>{dialog.Close();};
	}

	//カードのメッセージを作る
	public void SetShareCardInfoString(string info)
	{
		// Must be set before the confirm button is pressed, or the card message is sent as an
		// empty string.
		_shareCardInfo = info;
		return;
	}

	//--------------------------------------------------------------------------
	private void Update()
	{
		// The card flag comes from the card send callback. The normal flag comes from the message
		// send or from an empty input. The parent is closed once and both flags are reset.
		if (_isSendCardMsg && _isSendNormalMsg)
		{
			//終了する
			gameObject.transform.parent.GetComponent<DialogBase>().Close();
			_isSendCardMsg = false;
			_isSendNormalMsg = false;
		}
	}

	// 破棄
	private void OnDestroy()
	{
		// Stops pending queued loads, then releases every path recorded as loaded. Queued paths
		// are recorded only after their load callback has run.
		_loadQueue.Clear();

		Toolbox.ResourcesManager.RemoveAssetGroup(_loadedList);
	}
}
