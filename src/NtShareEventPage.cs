/*
 * Drives the share-event page: it fetches the event info, loads its art, effect, audio and reward
 * thumbnails, then fills the reward grid and text. Opening runs Init, which wires the buttons and
 * starts InitNetAndResources; that coroutine ends by signalling the view ready, and the fade-in
 * plays a voice line and BGM. Every loaded path is gathered in _loadPathList so that Final, run on
 * close, can release them together with the voice. Update moves the scrollbar toward a target set
 * by the arrow buttons and fades the chat bubble out when the voice ends. Claiming a reward
 * confirms in a dialog, sends a receive request and redraws the page.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Wizard.Scripts.Network.Data.TaskData.Arena;
using System;
using Wizard;
using DG.Tweening;
using Cute;

/// <summary>
/// 联动分享活动
/// </summary>
public class NtShareEventPage: UIBase
{
	#region Private

	[SerializeField]
	private UITexture _eventTitleTexture = null;

	[SerializeField]
	private UITexture _charaTexture = null;

	[SerializeField]
	private UITexture _bgTexture = null;

	[SerializeField]
	private UIPanel _charaTexturePanel = null;
     //角色图动画

	[SerializeField]
	private UIButton _closeButton = null;       //按钮

	[SerializeField]
	private UIButton _infoButton = null;

	[SerializeField]
	private Wizard.RewardBase _parts_rewardDialog = null;

	[SerializeField]
	private UILabel _infoText1 = null;

	[SerializeField]
	private UILabel _infoTextTime = null;

	[SerializeField]
	private UILabel _infoTextCondition = null;

	[SerializeField]
	private UILabel _infoTextShareTimes = null;      //文字

	[SerializeField]
	private UISprite _infoSpriteFinish = null;

	[SerializeField]
	private UILabel _chatText = null;

	[SerializeField]
	private UISprite _chatBg = null;

	[SerializeField]
	private UIWidget _chatPart = null;            //聊天框

	#endregion

	#region Public
	public GameObject NtDialogOnlyTextObj = null;

	public UIGrid GridReward=null;            //领取奖励

    public GameObject ItemReward=null;

	public UIScrollBar Scrollbar=null;

	public UIScrollView ScrollView=null;

	public GameObject BtnLeft=null;

	public GameObject BtnRight=null;

	public GameObject BtnDrag=null;
    #endregion

    #region Private变量

    /// <summary>
    /// 0 means idle; 2 (set by the arrow buttons) eases in steps; 1 jumps the whole distance in one
    /// frame.
    /// </summary>
    private int scrollingType;

	/// <summary>
	/// Target scrollbar value, clamped to 0–1 by the arrow handlers.
	/// </summary>
	private float scrollValue;

	private string selectEffectName = "selectEffect";

	private string selectEffectCmnName = "cmn_login_icon_3_nt";

	/// <summary>
	/// Every asset path this page loaded; Final releases the whole group, so any path added here is
	/// unloaded on close.
	/// </summary>
	private List<string> _loadPathList = new List<string>();

	private Wizard.NtShareEventSettingMaster settingData = null;      //nt活动设置数据

	/// <summary>
	/// Effect instance created during loading and used as the template that addSelectEffect clones
	/// onto claimable items.
	/// </summary>
	private GameObject selectEffectObjNt=null;

	/// <summary>
	/// Reward list shown in the grid; an item's name is its index into this list.
	/// </summary>
	private List<NtShareEventReward> rewardListCur;
	#endregion

	#region 音频
	/// <summary>
	/// Voice cycle: a click moves None to Clicked, the load callback moves Clicked to StartPlaying,
	/// and Update returns it to None when playback stops.
	/// </summary>
	protected enum VoiceState
	{
		None,
		Clicked,
		StartPlaying
	}
	protected VoiceState playVoiceState = VoiceState.None;

	/// <summary>
	/// Entry point from elsewhere. When sharing is open, it requests the event info and switches to
	/// this page once the connection completes; otherwise it only shows an informational dialog.
	/// </summary>
	public static void ShowShareEventPage()
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_CANCEL_TRANS);

		if (NgShareMgr.IsOpenShare())
		{
			Wizard.NtShareEventInfoTask task = new Wizard.NtShareEventInfoTask();
			task.SetParameter();
			UIManager.GetInstance().StartCoroutine(
				Toolbox.NetworkManager.Connect(task, error =>
				{
					// The error argument is not inspected before the scene change.
					UIManager.ChangeViewSceneParam changeParam = new UIManager.ChangeViewSceneParam();
					changeParam.MyPageMenuIndex = 0;
					UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.NtShareEventPage, changeParam);
				})
			);
		}
		else
		{
			DialogBase dialog            = UIManager.GetInstance().CreateDialogClose(false);
			dialog.SetSize(DialogBase.Size.M);
			dialog.SetTextAlignment(NGUIText.Alignment.Left);
			dialog.SetTitleLabel(Wizard.Data.SystemText.Get("NtShareEvent_009"));
			dialog.SetText(Wizard.Data.SystemText.Get("NtShareEvent_010"), false);
			dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
		}
	}

	public override void onFirstStart()
	{
		// Set before the base call so the value is already in place when base setup runs.
		IsShowFooterMenu = false;

		base.onFirstStart();
	}

	protected override void onOpen()
	{
		base.onOpen();
		Init();
	}

	protected override void onClose()
	{
		// Resources and voice are released before the base close runs.
		Final();

		base.onClose();
    }

	/// <summary>
	/// 初始化
	/// </summary>
	private void Init()
	{
        InitFooter();

		_infoText1.text = Wizard.Data.SystemText.Get("NtShareEvent_001");

		UIEventListener.Get(_closeButton.gameObject).onClick = this.onCloseBtn;

		UIEventListener.Get(_infoButton.gameObject).onClick = this.onInfoBtn;

		UIEventListener.Get(BtnLeft).onClick = this.onClickScrollLeft;

		UIEventListener.Get(BtnRight).onClick = this.onClickScrollRight;

		UIEventListener.Get(BtnDrag).onClick = onClickDrag;

		// Tapping the character replays a random voice line; onClickPlayVoice ignores taps while a
		// line is loading or playing.
		UIEventListener.Get(_charaTexture.gameObject).onClick = this.onClickPlayVoice;   //点击角色播放音频

		StartCoroutine(InitNetAndResources());

		if (UIManager.IsIphoneX)
		{
			// On notch devices the background is enlarged by 1.2 to cover the wider screen.
			_bgTexture.transform.localScale = Vector3.one *1.2f;
		}

		// The chat bubble stays hidden until a voice line fades it in.
		_chatPart.alpha = 0;
	}

	/// <summary>
	/// 结束
	/// </summary>
	private void Final()
	{
		// Unloads everything gathered during InitNetAndResources, including the paths returned by
		// the particle shader setup.
		Toolbox.ResourcesManager.RemoveAssetGroup(_loadPathList);
		_loadPathList.Clear();

		// Stops the voice and schedules its unload after the fade-out.
		Stop(true);

		iTween.Stop(_chatPart.gameObject);

		selectEffectObjNt=null;
	}

	private IEnumerator InitNetAndResources()
	{
		// settingData stays null when there is no event data or no matching setting; the texture,
		// BGM and character steps are then skipped.
		if (Wizard.Data.NtShareEventInfo.data != null &&
			Wizard.Data.Master.NtShareEventSettingDic.ContainsKey(Wizard.Data.NtShareEventInfo.data.activity_id))     //查找网路活动id
		{
			settingData = Wizard.Data.Master.NtShareEventSettingDic[Wizard.Data.NtShareEventInfo.data.activity_id];
		}

		// 加载素材

		ResourcesManager resMgr = Toolbox.ResourcesManager;
        
        // The select effect is loaded on its own first because it is instantiated below before the
        // rest of the group loads.
        _loadPathList.Add(resMgr.GetAssetTypePath(selectEffectCmnName, ResourcesManager.AssetLoadPathType.Effect2D));

		//选择效果加载完  在进行下一步加载
		yield return StartCoroutine(resMgr.LoadAssetGroupAsync(_loadPathList));

		if (settingData != null)
		{
			_loadPathList.Add(resMgr.GetAssetTypePath(settingData.bg_name, ResourcesManager.AssetLoadPathType.StoryBackground));
			_loadPathList.Add(resMgr.GetAssetTypePath(settingData.character_pic_id, ResourcesManager.AssetLoadPathType.ClassCharaBase));
			_loadPathList.Add(resMgr.GetAssetTypePath(settingData.title_pic_name, ResourcesManager.AssetLoadPathType.NtShareEventTitle));
			// The BGM cue sheet and wave bank are loaded only when settingData exists, yet
			// OnFinishFadeIn plays the BGM either way.
			_loadPathList.Add("b/bgm_field_01.acb");
            _loadPathList.Add("b/bgm_field_01.awb");
        }

        // Counts pending asynchronous work; the loop below waits until the shader callback
        // decrements it back to 0.
        int lockCount = 0;
		//资源获得Resources文件夹下的path路径
		var rsc = resMgr.LoadObject(resMgr.GetAssetTypePath(selectEffectCmnName, ResourcesManager.AssetLoadPathType.Effect2D, true)) as GameObject;
		//NGUI 添加一个子节点  以rsc为子节点
		var tmp = NGUITools.AddChild(this.gameObject, rsc);
		// The effect instance is kept as a template for addSelectEffect.
		selectEffectObjNt = tmp;
		++lockCount;

				//初始化联动版Ui粒子效果
		_loadPathList.AddRange(GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(tmp,
			() =>
			{
				// Paths returned by SetUIParticleShader were appended to _loadPathList, so they
				// are also released in Final.
				--lockCount;
			}));
        
        while (lockCount > 0)
		{
			yield return null;
		}

		// 获取奖励缩略图路径
		if (Wizard.Data.NtShareEventInfo.data != null)
		{
			NtShareEventInfoDetail commonData = Wizard.Data.NtShareEventInfo.data;

			List<int> bgIdList = new List<int>();

			if (commonData != null && commonData.rewardList != null)
			{
				NtShareEventReward reward = null;
				for (int i = 0; i < commonData.rewardList.Count; i++)
				{
					string loadPath = string.Empty;

					reward = commonData.rewardList[i];
					if (reward != null)
					{
						// Background rewards only have their IDs recorded; no thumbnail path is
						// added for them.
						if ((int)Wizard.UserGoods.Type.BG == reward.reward_type)
						{
							// 背景没缩略图
							if (!bgIdList.Contains((int)reward.RewardUserGoodsId))
							{
								bgIdList.Add((int)reward.RewardUserGoodsId);
							}
						}
						else if ((int)UserGoods.Type.X_COIN == reward.reward_type ||
							(int)UserGoods.Type.VIGORUS == reward.reward_type ||
							(int)UserGoods.Type.ITEM == reward.reward_type ||
							(int)UserGoods.Type.FACILITY == reward.reward_type ||
							(int)UserGoods.Type.CHARA_SOUL == reward.reward_type ||
							(int)UserGoods.Type.CHARA_GENESE == reward.reward_type ||
							(int)UserGoods.Type.INVALID_COIN == reward.reward_type)
						{
							// Currency, item and character-resource rewards share the Item path
							// type, with a name derived from type and ID.
							string thumbnailName = UserGoods.GetUserGoodsImageName((UserGoods.Type)reward.reward_type, reward.RewardUserGoodsId);
							loadPath = Toolbox.ResourcesManager.GetAssetTypePath(thumbnailName, Cute.ResourcesManager.AssetLoadPathType.Item);
						}
						else if ((int)Wizard.UserGoods.Type.SLEEVE == reward.reward_type)
						{
							loadPath = Toolbox.ResourcesManager.GetAssetTypePath(reward.RewardUserGoodsId.ToString(), Cute.ResourcesManager.AssetLoadPathType.SleeveTexture);
						}                        
                        else if((int)Wizard.UserGoods.Type.NT_CHARA_SKIN == reward.reward_type)
                        {
                            //主体
                            loadPath = Toolbox.ResourcesManager.GetAssetTypePath(reward.displayReward.UserGoodsData.ThumbnailNt, ResourcesManager.AssetLoadPathType.Item);
                            // Skin rewards add two paths: the NT thumbnail here and the
                            // class-character skin thumbnail below.
                            if (loadPath != string.Empty && !_loadPathList.Contains(loadPath))
                            {
                                _loadPathList.Add(loadPath);
                            }
                            //角色立絵
                            loadPath = Toolbox.ResourcesManager.GetAssetTypePath(reward.RewardUserGoodsId.ToString(), Cute.ResourcesManager.AssetLoadPathType.ClassCharaSkinThumbnail);
                        }

						// The Contains check keeps each path in the group only once, even when
						// several rewards share a thumbnail.
						if (loadPath != string.Empty && !_loadPathList.Contains(loadPath))
						{
							_loadPathList.Add(loadPath);
						}
					}
				}
			}
		}

        // 加载素材
        yield return StartCoroutine(resMgr.LoadAssetGroupAsync(_loadPathList));

		// The whole list is loaded again here, including the already loaded effect path, before
		// the UI reads any texture.
		if (Wizard.Data.NtShareEventInfo.data != null)
		{
			updateUI();
		}

		// 刘海机型屏幕适配
		if (UIManager.IsIphoneX)
		{
			// Assumes MainRoot with children bottomright, topright, topleft and bottom; a missing
			// child throws. Side anchors shift 85 px inward, bottom ones 21 px up.
			Transform mainRoot = transform.Find("MainRoot");
			UIAnchor bottomright = mainRoot.Find("bottomright").GetComponent<UIAnchor>();
			bottomright.uiCamera = UIManager.GetInstance().getCamera();
			bottomright.pixelOffset = new Vector2(0f, 21f);
			bottomright.enabled = true;
			UIAnchor topright = mainRoot.Find("topright").GetComponent<UIAnchor>();
			topright.uiCamera = UIManager.GetInstance().getCamera();
			topright.pixelOffset = new Vector2(-85f, 0f);
			topright.enabled = true;
			UIAnchor topleft = mainRoot.Find("topleft").GetComponent<UIAnchor>();
			topleft.uiCamera = UIManager.GetInstance().getCamera();
			topleft.pixelOffset = new Vector2(85f, 0f);
			topleft.enabled = true;
			UIAnchor bottom = mainRoot.Find("bottom").GetComponent<UIAnchor>();
			bottom.uiCamera = UIManager.GetInstance().getCamera();
			bottom.pixelOffset = new Vector2(0f, 21f);
			bottom.enabled = true;
		}

		// Signals the view is ready; OnFinishFadeIn runs after the fade-in.
		UIManager.GetInstance().OnReadyViewScene(true, null, this.OnFinishFadeIn);
	}

	/// <summary>
	/// footer 初始化
	/// </summary>
	private void  InitFooter()
	{
		UIManager.GetInstance().ShowFooterMenu(false);
	}
	/// <summary>
	/// 点击角色播放音频
	/// </summary>
	private void OnFinishFadeIn()
	{
		// Passing null is fine because the handler does not use its argument.
		this.onClickPlayVoice(null);

		GameMgr.GetIns().GetSoundMgr().PlayBGM(string.Format("bgm_field_01"));
	}

	/// <summary>
	/// 左滑动
	/// </summary>
	/// <param name="btn"></param>
	private void onClickScrollLeft(GameObject btn)
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_CANCEL);

		scrollingType = 2;
		// Moves one visible page left. Example: value 0.5 and barSize 0.3 give a target of 0.2;
		// value 0.1 clamps to 0.
		scrollValue = Mathf.Max(0, Scrollbar.value - Scrollbar.barSize);
	}
	/// <summary>
	/// 右滑动
	/// </summary>
	/// <param name="btn"></param>
	private void onClickScrollRight(GameObject btn)
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_CANCEL);

		scrollingType = 2;
		// One page right, clamped at 1. Example: 0.8 + 0.3 gives 1.
		scrollValue = Mathf.Min(1, Scrollbar.value + Scrollbar.barSize);
	}

	/// <summary>
	/// 返回MyPage
	/// </summary>
	/// <param name="g"></param>
	private void onCloseBtn(GameObject g)
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_CANCEL);

		UIManager.ChangeViewSceneParam changeParam = new UIManager.ChangeViewSceneParam();
		changeParam.MyPageMenuIndex = 0;
		UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage, changeParam);
	}

	/// <summary>
	/// 信息按钮点击
	/// </summary>
	/// <param name="g"></param>
	private void onInfoBtn(GameObject g)
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_CANCEL);

		DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);

		dialog.SetSize(DialogBase.Size.M);
		dialog.SetTitleLabel(Wizard.Data.SystemText.Get("NtShareEvent_007"));
		dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);

		GameObject obj = UnityEngine.Object.Instantiate(NtDialogOnlyTextObj);
		UILabel t_label = obj.transform.Find("NtDetailMsg").GetComponent<UILabel>();

		dialog.SetObj(obj);

		t_label.text = Wizard.Data.SystemText.Get("NtShareEvent_008");
		t_label.alignment = NGUIText.Alignment.Left;
		t_label.spacingY = 10;
	}

	/// <summary>
	/// 拖动
	/// </summary>
	/// <param name="btn"></param>
	private void onClickDrag(GameObject btn)
	{ 
		// Dragging cancels any arrow-driven scroll so Update stops moving the bar.
		scrollingType = 0;
	}

	/// <summary>
	/// 播放音频
	/// </summary>
	/// <param name="g"></param>
	private void onClickPlayVoice(GameObject g)
	{
		// Only starts when no voice is playing and the previous cycle finished, so repeated taps
		// are ignored.
		if (!GameMgr.GetIns().GetSoundMgr().IsVoicePlaying() && playVoiceState == VoiceState.None)
		{
			playVoiceState = VoiceState.Clicked;

			// Range with int arguments excludes the upper bound, so each entry of the chat list
			// can be chosen.
			int rand = UnityEngine.Random.Range(0, Wizard.Data.Master.NtShareEventChatList.Count);
			NtShareChatMaster temp = Wizard.Data.Master.NtShareEventChatList[rand];
			string voiceCueNameTemp = "";
			string chatStr = "";
			if (temp != null)
			{
				voiceCueNameTemp = temp.voice_cue_name;
				chatStr = temp.getChatText();
			}
			// Empty or null (after Stop(true)) means nothing is loaded, so the new cue is recorded
			// without stopping anything.
			if (string.IsNullOrEmpty(voiceCueName))
			{
				voiceCueName = voiceCueNameTemp;
			}
			else if (voiceCueName != voiceCueNameTemp)
			{
				// A different cue unloads the previous one before the new load starts.
				Stop(true);
				voiceCueName = voiceCueNameTemp;
			}

			// State moves to StartPlaying only once the voice has loaded and begun; Update waits
			// for that state.
			GameMgr.GetIns().GetSoundMgr().LoadVoice(voiceCueNameTemp, () =>
			{
				GameMgr.GetIns().GetSoundMgr().PlayVoiceScenario(voiceCueNameTemp);
				playVoiceState = VoiceState.StartPlaying;
			});

            // The text is shown and fades in at once, before the audio finishes loading.
            _chatText.text = chatStr;
			chatFadeCN(true);
		}
	}
	private string voiceCueName = "";
	public void Stop(bool isUnload)
	{
		// Null means Stop(true) already ran, so a second call does nothing.
		if (voiceCueName == null)
		{
			return;
		}
		var self = GameMgr.GetIns().GetSoundMgr();
		// StopVoiceAll returns the fade time; unloading waits that long so the fade is not cut
		// off.
		var fadeTime = self.StopVoiceAll();
		if (isUnload)
		{
			// The cue name is copied and cleared first so the delayed unload targets the right cue
			// and later Stop calls return early.
			var unloadId = voiceCueName;
			voiceCueName = null;
			UIManager.GetInstance().StartCoroutine(Timer.DelayMethod(fadeTime,
			() =>
			{
				self.UnloadVoice(unloadId);
			}));
		}
	}

	/// <summary>
	/// 角色会话 文字动画 
	/// </summary>
	/// <param name="show"></param>
	private void chatFadeCN(bool show)
	{
		// An inactive bubble is not tweened; its alpha is left unchanged.
		if (_chatPart != null && _chatPart.gameObject.activeSelf)
		{
			// Fade-out takes 0.9 s; fade-in overrides this with 0.3 s.
			float time = 0.9f;
			iTween.Stop(_chatPart.gameObject);

			float from = 1f, to = 0f;

			if (show)
			{
				from = 0f;
				to = 1f;
				time = 0.3f;
			}

			_chatPart.alpha = from;
			// iTween calls the update method by name on this object, so renaming
			// OnUpdateTweenStrategyBtnsFade stops the fade.
			iTween.ValueTo(_chatPart.gameObject, iTween.Hash(
				"from", from,
				"to", to,
				"time", time,
				"onupdate", "OnUpdateTweenStrategyBtnsFade",
				"onupdatetarget", this.gameObject));
		}
	}

	/// <summary>
	/// 角色会话 文字动画 控制动画中透明
	/// </summary>
	/// <param name="value"></param>
	private void OnUpdateTweenStrategyBtnsFade(float value)
	{
		_chatPart.alpha = value;
	}

	void Update()
	{
		//控制左右滑动
		if (scrollingType != 0)
		{
			float v = Scrollbar.value;
			float diff = Mathf.Abs(v - scrollValue);
			// Within 0.01 of the target counts as arrived and scrolling stops.
			if (diff <= 0.01f)
			{
				scrollingType = 0;
			}
			else
			{
				float speed = 1f; // 一次移动固定距离

				if (scrollingType == 1) // 一次移动一个比例
				{
					speed = diff;
				}
				else
				{
					// Eases in: steps of 0.1, then 0.05, then the remainder. Example from 0 to
					// 0.3: 0.1, 0.2, 0.25, 0.3.
					if (diff > 0.1f) // 如果距离大于一个比例的话需要加速，一次移动v/10
					{
						speed = 0.1f;
					}
					else if (diff > 0.05f) // 如果距离小于v/10但是大于v/20，一次移动v/20
					{
						speed = 0.05f;
					}
					else // 最后移动剩余距离
					{
						speed = diff;
					}
				}

				// The sign of the step is chosen here; speed is always the positive distance.
				if (v < scrollValue)
				{
					Scrollbar.value += speed;
				}
				else
				{
					Scrollbar.value -= speed;
				}
			}
		}

		//判断角色会话是否播放完 播放完 消失
		if (playVoiceState == VoiceState.StartPlaying &&!GameMgr.GetIns().GetSoundMgr().IsVoicePlaying())
		{
			// Playback ended after starting, so the bubble fades out and a new tap is accepted.
			playVoiceState = VoiceState.None;
			chatFadeCN(false);
		}
	}

	/// <summary>
	/// 设置领取时间
	/// </summary>
	private void setTimeText()
	{
		//设置时间
		_infoTextTime.text = Wizard.Data.NtShareEventInfo.data.begin_time + " - " + Wizard.Data.NtShareEventInfo.data.end_time;

		//将时间从年月日小部分开始
		DateTime start = System.DateTime.Parse(Wizard.Data.NtShareEventInfo.data.begin_time);
		// DateTime.Parse throws FormatException on an unparsable time string.
		DateTime end = System.DateTime.Parse(Wizard.Data.NtShareEventInfo.data.end_time);

		Wizard.SystemText text = Wizard.Data.SystemText;
		// Hour and minute are padded to two digits; 9:05 becomes "09" and "05".
		string startTimeStr = text.Get("NtShareEvent_002", start.Year.ToString(), start.Month.ToString(), start.Day.ToString(), start.Hour.ToString("00"), start.Minute.ToString("00"));
		string endTimeStr = text.Get("NtShareEvent_002", end.Year.ToString(), end.Month.ToString(), end.Day.ToString(), end.Hour.ToString("00"), end.Minute.ToString("00"));

		// Replaces the raw begin–end text set above with the formatted version.
		_infoTextTime.text = startTimeStr + " - " + endTimeStr;
	}
    /// <summary>
    /// 刷新ui
    /// </summary>
    private void updateUI(bool onlyReward = false)
    {
        //不只更新奖励时 更新纹理
        if (!onlyReward && settingData != null)
        {
            //背景纹理读出  贴图给_bgTexture
            _bgTexture.mainTexture = Toolbox.ResourcesManager.LoadObject<Texture>(Toolbox.ResourcesManager.GetAssetTypePath(settingData.bg_name, Cute.ResourcesManager.AssetLoadPathType.StoryBackground, true));
            // Loads use the same path types that InitNetAndResources loaded, so the textures are
            // already in memory.
            _charaTexture.mainTexture = Toolbox.ResourcesManager.LoadObject<Texture>(Toolbox.ResourcesManager.GetAssetTypePath(settingData.character_pic_id, Cute.ResourcesManager.AssetLoadPathType.ClassCharaBase, true));
            _eventTitleTexture.mainTexture = Toolbox.ResourcesManager.LoadObject<Texture>(Toolbox.ResourcesManager.GetAssetTypePath(settingData.title_pic_name, Cute.ResourcesManager.AssetLoadPathType.NtShareEventTitle, true));
        }
        
        // The reads below assume NtShareEventInfo.data is not null.
        Wizard.SystemText text = Wizard.Data.SystemText;                //Wizard.Data的类型

        //更新时间
        setTimeText();

        //分享数量要求，段位
        _infoTextCondition.text = text.Get("NtShareEvent_003", Wizard.Data.NtShareEventInfo.data.min_share_time.ToString(), text.Get("RankName_" + Wizard.Data.NtShareEventInfo.data.min_rank.ToString("D3")));

        //当前累计分享数量，
        _infoTextShareTimes.text = text.Get("NtShareEvent_004", Wizard.Data.NtShareEventInfo.data.share_time.ToString());

        //参加还是未参加活动
        if (Wizard.Data.NtShareEventInfo.data.my_share_time >= Wizard.Data.NtShareEventInfo.data.min_share_time &&
            PlayerStaticData.UserRankHighAllFormat() >= Wizard.Data.NtShareEventInfo.data.min_rank)
        {
            // Tag _00 when both the user's own share count and highest rank meet the event
            // minimums, otherwise _01.
            _infoSpriteFinish.spriteName = "nt_event_tag_ditelixi_00";
        }
		else
		{
			_infoSpriteFinish.spriteName = "nt_event_tag_ditelixi_01";
		}

		//更新奖励
		rewardListCur = Wizard.Data.NtShareEventInfo.data.rewardList;

		// Existing items are hidden and lose their effect first; only the ones needed are
		// reactivated below.
		int childCount = this.GridReward.transform.childCount;
		for (int i = 0; i < childCount; i++)
		{
			removeSelectEffect(this.GridReward.transform.GetChild(i).gameObject);       //移除选择特效
			this.GridReward.transform.GetChild(i).gameObject.SetActive(false);
		}

		// Items are reused by index and created only past the existing count. Example: with 3
		// children and 5 rewards, 0–2 are reused and 2 are added; with 2 rewards, child 2 stays
		// hidden.
		for (int i = 1; i <= rewardListCur.Count; i++)
		{
			int index = i - 1;
			var rewardData = rewardListCur[index].displayReward;

			GameObject item;
			if (index < childCount)
			{
				item = this.GridReward.transform.GetChild(index).gameObject;
			}
			else
			{
				item = NGUITools.AddChild(this.GridReward.gameObject, ItemReward);
			}

			// The index becomes the name, which onClickGet parses back to find the reward.
			item.name = index.ToString();
			item.SetActive(true);

			updateItem(item.transform, rewardListCur[index], index);
		}

        //刷新滚动条位置
		this.GridReward.Reposition();
		this.ScrollView.ResetPosition();
	}

	/// <summary>
	/// 更新奖励列表
	/// </summary>
	/// <param name="parent"></param>
	/// <param name="eventRewardData"></param>
	/// <param name="index"></param>
	private void updateItem(Transform parent, NtShareEventReward eventRewardData,int index)
	{
		// The item prefab must have children img, txtDesc, txtShareTimes, txtNum and txtGet.
		var reward = eventRewardData.displayReward;

		//奖励图片  描述  分享次数限定   数字  领取
        UITexture img = parent.Find("img").GetComponent<UITexture>();              //图片
        UILabel txtDesc = parent.Find("txtDesc").GetComponent<UILabel>();          //描述
        UILabel txtShareTimesLimit = parent.Find("txtShareTimes").GetComponent<UILabel>();       //分享次数限定
        UILabel txtNum = parent.Find("txtNum").GetComponent<UILabel>();
        GameObject txtGet = parent.Find("txtGet").gameObject;                       //领取
        Wizard.SystemText text = Wizard.Data.SystemText;

        //赋值
        img.mainTexture = Toolbox.ResourcesManager.LoadObject(Toolbox.ResourcesManager.GetAssetTypePath(reward.UserGoodsData.ThumbnailNt, ResourcesManager.AssetLoadPathType.Item, true)) as Texture;
        // The progress figure is rendered with Chinese numerals in the share-count text.
        txtDesc.text = text.Get("NtShareEvent_005");
        txtShareTimesLimit.text = text.Get("NtShareEvent_006", Global.GetNumberForChinese(eventRewardData.progress));
		// The count is shown only when above 1.
		txtNum.text = reward.num > 1 ? reward.num.ToString() : "";  			//图片上的数字
		// The click is cleared first so a reused item does not keep the previous reward's handler.
		UIEventListener.Get(img.gameObject).onClick = null;

		//是否领取物品
		if (eventRewardData.has_got)		//变灰  不可点击
		{
			// Claimed rewards are greyed out, show the claimed label and keep no click handler.
			txtGet.SetActive(true);
			img.color = Color.gray;
		}
		else
		{
			txtGet.SetActive(false);
			img.color = Color.white;

			//领取条件满足为红色 类似于邮箱通知
			if (Wizard.Data.NtShareEventInfo.data.share_time >= eventRewardData.progress &&			    //当前分享次数 >= 奖励条件所需次数
				Wizard.Data.NtShareEventInfo.data.my_share_time >= Wizard.Data.NtShareEventInfo.data.min_share_time &&     //我的分享次数>=  当前活动所需分享次数
				PlayerStaticData.UserRankHighAllFormat() >= Wizard.Data.NtShareEventInfo.data.min_rank)
			{
				// Claimable only when the global share count reaches this reward's progress and
				// the user meets the event's own share and rank minimums.
				addSelectEffect(parent.gameObject);

				UIEventListener.Get(img.gameObject).onClick = this.onClickGet;		//点击领取
			}
		}
	}
	/// <summary>
	/// 添加选择效果
	/// </summary>
	/// <param name="selectObj"></param>
	private void addSelectEffect(GameObject selectObj)
	{
		// The name check prevents stacking a second effect on the same item.
		if (selectObj != null && selectObj.transform.Find(selectEffectName) == null)
		{
			ResourcesManager rsrcMgr = Toolbox.ResourcesManager;

		    var rsc = selectEffectObjNt;

            var effectObject    =  NGUITools.AddChild(selectObj, rsc);
			effectObject.SetActive(true);
			effectObject.name = selectEffectName;

			ParticleSystem[] selectEffects = effectObject.GetComponentsInChildren<ParticleSystem>();
			foreach (var effect in selectEffects)
			{
				// Each particle system's start size is scaled by 0.9; 1.0 becomes 0.9.
				effect.startSize *= 0.9f;
			}
		}
	}

	/// <summary>
	/// 移除选择效果
	/// </summary>
	/// <param name="selectObj"></param>
	private void removeSelectEffect(GameObject selectObj)
	{
		if (selectObj != null)
		{
			Transform obj = selectObj.transform.Find(selectEffectName);
			if (obj != null)
			{
				// Destroyed immediately so that addSelectEffect's name check in the same updateUI
				// call no longer finds it.
				GameObject.DestroyImmediate(obj.gameObject);
			}
		}
	}

	/// <summary>
	/// 点击获取事件
	/// </summary>
	/// <param name="obj"></param>
	private void onClickGet(GameObject obj)
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.LOGIN_BONUS_STAMP_NEXT);

		// obj is the img child, so its parent is the item named with the reward index.
		int index = int.Parse(obj.transform.parent.gameObject.name);

		CreateRewardDialog(Wizard.Data.SystemText.Get("NtShareEvent_011"), rewardListCur[index].displayReward, () =>
		{
			if (Wizard.Data.NtShareEventInfo.data != null)
			{
				//网络活动结束
				DateTime endTime = System.DateTime.Parse(Wizard.Data.NtShareEventInfo.data.end_time);

				// The claim is sent only up to and including the event end time; later it shows an
				// ended dialog instead.
				if (DateTime.Compare(PlayerStaticData.UserTime.GetNowTime(), endTime) <= 0)
				{
					StartCoroutine(getShareReward(Wizard.Data.NtShareEventInfo.data.activity_id, rewardListCur[index].level_id));
				}
				else
				{
					DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
					dialog.SetSize(DialogBase.Size.M);
					dialog.SetTextAlignment(NGUIText.Alignment.Center);
					dialog.SetTitleLabel(Wizard.Data.SystemText.Get("NtShareEvent_009"));
					dialog.SetText(Wizard.Data.SystemText.Get("NtShareEvent_012"), false);
					dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
				}
			}
		},
		() =>
		{

		});
    }

    /// <summary>
    /// 领取奖励网络请求
    /// </summary>
    /// <param name="t_activity_id"></param>
    /// <param name="t_level"></param>
    /// <returns></returns>
    private IEnumerator getShareReward(int t_activity_id,int t_level)
    {
        // Sends the activity ID and the reward's level ID.
        Wizard.NtShareEventReceiveRewardTask task = new Wizard.NtShareEventReceiveRewardTask();
        task.SetParameter(t_activity_id, t_level);
        yield return StartCoroutine(
            Toolbox.NetworkManager.Connect(task, afterGetReward)
        );
    }

    private void afterGetReward(NetworkTask.ResultCode error)
    {
        // The result code is not inspected; the whole page, textures included, is redrawn from the
        // current event data.
        updateUI();     //更新ui
    }

	/// <summary>
	/// OK runs callbackOnOk and closing runs callbackOnClose; the reward prefab is cloned into the
	/// dialog.
	/// </summary>
	public DialogBase CreateRewardDialog(string title, Wizard.Scripts.Network.Data.TaskData.Arena.Reward reward, System.Action callbackOnOk, System.Action callbackOnClose)
	{
		DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);

		dialog.SetSize(DialogBase.Size.M);
		dialog.SetTitleLabel(title);
		dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
		dialog.onPushButton1 = callbackOnOk;
		dialog.OnClose = callbackOnClose;

		Wizard.RewardBase rewardBaseObj = NGUITools.AddChild(dialog.gameObject, _parts_rewardDialog.gameObject).GetComponent<Wizard.RewardBase>();
		rewardBaseObj.AddReward(reward);

		// EndCreate is called after every AddReward.
		rewardBaseObj.EndCreate();

		return dialog;
	}
	#endregion

}
