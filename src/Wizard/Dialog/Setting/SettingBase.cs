/*
 * Builds the scrollable settings list shown inside a close dialog. CreateDialog clones a prefab,
 * calls Create(type) to add the rows for that page, then wraps the object in a medium dialog with
 * an OK button. Every row is cloned from a serialized template by a CreateX helper, which names it
 * after its ID and registers it in m_dicItems; later callbacks look up sibling rows there to keep
 * them consistent. Row callbacks store values through PlayerPrefsWrapper and pass them on to the
 * sound manager, battle manager, freshman tutorial and video hosting systems. On the quality page
 * one slider's level drives two toggles, and the shared isSetState and isInnderSetting flags
 * decide when a toggle skips its confirmation dialog. Freshman toggles attach their listeners
 * late, once canAddCallback is true.
 */
using System.Collections.Generic;
using Cute;

namespace Wizard.Dialog.Setting
{
	public class SettingBase : UnityEngine.MonoBehaviour
	{
		/// <summary>
		/// Keys for m_dicItems. Each created row's GameObject is also renamed to its ID's ToString,
		/// so these member names appear as object names in the hierarchy.
		/// </summary>
		public enum ID
		{
			/// <summary> サウンド </summary>
			SOUND = 0,

			/// <summary> BGM </summary>
			BGM,

			/// <summary> SE </summary>
			SE,

			/// <summary> VOICE</summary>
			VOICE,

			/// <summary> 字幕表示 </summary>
			MOVIE_SUBTITLES,

			/// <summary> エフェクト表示 </summary>
			BATTLE_EFFECT_DISPLAY,

			/// <summary> エフェクト </summary>
			EFFECT_DISPLAY,

			/// <summary> セミコス表示 </summary>
			LEADER_ANIMATION_DISPLAY,

			/// <summary> パスの有効度表示</summary>
			PREDICTION_ICONS_DISPLAY,

			/// <summary>トントン確認コスト残留アラート</summary>
			TURN_END_CONFIRM,

			/// <summary> セミコス成長アラート</summary>
			EVOLVE_CONFIRM,

			/// <summary> フィクスドコスト表示</summary>
			FIXEDUSE_COST_INFO,

			/// <summary> 対戦中のメッセージを表示する</summary>
			OPPONENT_MESSAGE_DISPLAY,

			/// <summary> 対戦中の相手のスキンを初期スキンに固定する</summary>
			OPPONENT_SHOW_DEFAULT_SKIN,

			/// <summary> カードのシャイン演出再生を許可する</summary>
			SHOW_FOIL_CARD_ANIMATION,

			/// <summary> 旧OS向け回線選択</summary>
			SELECT_WSS,

			/// <summary> 有料要素における確認アラート</summary>
			PURCHASE_ALERT,

			/// <summary> 画面の向きを固定する</summary>
			SCREEN_FIX,

			/// <summary> フレンド対戦時の対戦者メッセージ表示 </summary>
			INVITATION_FRIEND_ROOM,

			/// <summary> 対戦中の招待要請表示 </summary>
			INVITATION_IN_BATTLE,

			/// <summary> フレンド一覧開いている時の招待要請表示 </summary>
			INVITATION_IN_OFFLINE,

			/// <summary> フレンド申請要請受け取り表示 </summary>
			RECEIVED_FRIEND_APPLY,

			/// <summary> 編成画面常時表示 </summary>
			SHOW_PANEL_ALWAYS,

			/// <summary> 編成画面常時表示サイドログ </summary>
			SHOW_SIDE_LOG,

			/// <summary> フュージョンアニメ再生を許可する </summary>
			SHOW_FUSION_CARD_PLAY_DIALOG,

			/// <summary> シナリオパス時、操作可能になるまで自動でメッセージ送りを行う </summary>
			AUTO_MESSAGE,

			/// <summary> シンプル画面 </summary>
			SIMPLE_STAGE,

			/// <summary> コラボ別音声再生</summary>
			COLLABORATION_SOUND,

			/// <summary> 選択した背景を使う</summary>
			USE_STAGE_SELECT,

			/// <summary> 背景選択 </summary>
			STAGE_SELECT,

			/// <summary> 敵キャラ名表示 </summary>
			ENEMYNAME_DISPLAY,

			/// <summary> 録画モード有効 </summary>
			RECORD_MODE,

			///<summary>録画データをアップロードするボタン</summary>
			RECORD_UPLOAD,

			///<summary>アップロード済み録画を視聴するボタン</summary>
			RECORD_WATCH,

			///<summary>録画中の録画一時停止/再開ボタン</summary>
			RECORD_PAUSE,

			///<summary>録画再開ボタン</summary>
			RECORD_RESUME,

			///<summary>録画終了ボタン</summary>
			RECORD_STOP,

			///<summary>録画中フェイスカメラ表示 ON/OFF</summary>
			RECORD_FACECAMERA,

			///<summary>録画中マイクを使用する ON/OFF</summary>
			RECORD_MICROPHONE,

			///<summary>録画中のマイクの感度</summary>
			RECORD_MICROPHONE_GAIN,

			///<summary>メニュー周りの録画を一時停止する ON/OFF</summary>
			RECORD_PAUSE_IN_MENU,

			///<summary>録画ボタンのコンテナ</summary>
			RECORD_BUTTON_GRID,

			///<summary>配信モード有効</summary>
			PUBLISH_MODE,

			/// <summary> サウンドの設定 </summary>
			PLAY_SOUND_IN_BG,

			/// <summary>フルスクリーン(表示)</summary>
			FULLSCREEN,

			/// <summary>解像度(表示)</summary>
			RESOLUTION,

			/// <summary>FPS(表示)</summary>
			FPS,

			/// <summary>マウスでゲームを操作する(操作)</summary>
			MOUSE_CONTROL,

			/// <summary>マウスのショートカット プレイ</summary>
			MOUSE_SHORTCUT_PLAY,

			/// <summary>マウスのショートカット 進化、成長</summary>
			MOUSE_SHORTCUT_EVOLUTION,

			/// <summary>マウスのショートカット 詳細ウインドウ切り替え</summary>
			MOUSE_SHORTCUT_DETAIL,

			/// <summary>対戦中の詳細パネルの開閉(操作)</summary>
			BATTLE_DETAIL_PANEL_SIZE,

			/// <summary>キーボードでゲームを操作する(操作)</summary>
			KEYBOARD_CONTROL,

			/// <summary>キーボードのショートカット 進化</summary>
			KEYBOARD_SHORTCUT_EVOLUTION,

			/// <summary>キーボードのショートカット プレイ</summary>
			KEYBOARD_SHORTCUT_SPACE,

			/// <summary>デッキ証BGM再生時にゲーム内BGMを再生する</summary>
			PLAY_BGM_ON_OTHER_BGM,

			/// <summary>結果発表</summary>
			BATTLE_PASS_SHOW_RESULT,

			/// <summary>HUB(操作)</summary>
			NETWORK_PAGE_CONTROL,

			/// <summary>SPAN(HUB)攻略記事表示ボタン</summary>
			NETWORK_PAGE_STRATEGY,

			/// <summary>SPAN(HUB)カードインフォ最新コメント表示</summary>
			NETWORK_PAGE_CARD_COMMENT,

			/// <summary>SPAN(HUB)デッキレンタル最新コメント表示</summary>
			NETWORK_PAGE_DECK_COMMENT,

			/// <summary>SPAN(HUB)メイン画面 最新おすすめ情報</summary>
			NETWORK_PAGE_MAIN_STRATEGY,
			
			/// <summary>新手帮助总开关</summary>
			NT_FRESHMAN_TOGGLE,
			
			/// <summary>剧情教程开关</summary>
			NT_SCENARIO_TOGGLE,

			/// <summary>手选职业时的教程开关</summary>
			NT_FRESHMAN_SELECT_CLASS,
			
			/// <summary>剧情提示开关</summary>
			NT_FRESHMAN_STORY,
			
			/// <summary>战斗中提示开关 </summary>
			NT_FRESHMAN_BATTLE_CLASS_TIP,

			/// <summary>战斗失败提示开关 </summary>
			NT_FRESHMAN_BATTLE_FAILED_TIP,
			
			/// <summary>没有示例卡组时的教程开关 </summary>
			NT_FRESHMAN_DECK_DETAIL,
		}

		/// <summary>
		/// CreateDialog takes this value and Create(Type) stores it. NORMAL clones
		/// OptionSettingPrefab and adds nothing beyond the parameterless Create. Every other value
		/// clones SettingPrefab and gets its rows from the switch in Create(Type).
		/// </summary>
		public enum Type
		{
			NORMAL = 0,
			SCENARIO,
			VIDEOHOSTING_SETTING_RECORD,
			VIDEOHOSTING_SETTING_PUBLISH,
			VIDEOHOSTING_MENU_RECORD,
			VIDEOHOSTING_MENU_PUBLISH,
			QUALITY,
		}

		/// <summary> 子のステータス変更時ラベルの位置 </summary>
		protected static readonly UnityEngine.Vector3 CHILD_STATE_LABEL_POS = new UnityEngine.Vector3(-297.0f, 0.0f, 0.0f);

		/// <summary>配信モード切り替わったときにトグルの位置を変える</summary>
		private static readonly UnityEngine.Vector3 PUBLISHMODE_STATELABEL_POS = new UnityEngine.Vector3(80.0f, 0.0f, 0.0f);
		/// <summary>
		/// Paired with PUBLISHMODE_STATELABEL_POS. CreateToggle_PublishMode moves both the check
		/// sprite and the state text to these x offsets.
		/// </summary>
		private static readonly UnityEngine.Vector3 PUBLISHMODE_TOGGLE_POS = new UnityEngine.Vector3(275.0f, 0.0f, 0.0f);

		/// <summary>録画モード切り替わったときにトグルの位置を変える</summary>
		private static readonly UnityEngine.Vector3 RECORDMODE_STATELABEL_POS = new UnityEngine.Vector3(80.0f, 0.0f, 0.0f);

		/// <summary>録画モード切り替わったときにトグルの位置を変える</summary>
		private static readonly UnityEngine.Vector3 RECORDMODE_TOGGLE_POS = new UnityEngine.Vector3(275.0f, 0.0f, 0.0f);

		///<summary>録画ウインドウ「録画再開/一時停止」ボタンのNameアイコン位置</summary>
		private static readonly UnityEngine.Vector3 SPRITE_POS_RECORD_PLAYPAUSE = new UnityEngine.Vector3(-93.0f, 0.0f, 0.0f);

		///<summary>録画ウインドウ「録画終了」ボタンのNameアイコン位置</summary>
		private static readonly UnityEngine.Vector3 SPRITE_POS_RECORD_STOP = new UnityEngine.Vector3(-93.0f, 0.0f, 0.0f);

		///<summary>録画ウインドウ「録画再開/一時停止」ボタンのNameラベル位置</summary>
		private static readonly UnityEngine.Vector3 LABEL_POS_RECORD_PLAYPAUSE = new UnityEngine.Vector3(20.0f, 0.0f, 0.0f);

		///<summary>録画ウインドウ「録画終了」ボタンのNameラベル位置</summary>
		private static readonly UnityEngine.Vector3 LABEL_POS_RECORD_STOP = new UnityEngine.Vector3(20.0f, 0.0f, 0.0f);

		/// <summary>
		/// Parent for the video hosting rows. It returns the same object the generic helpers use
		/// for their scroll view, so those rows end up in the one shared list.
		/// </summary>
		protected UnityEngine.GameObject SingleTabRoot { get { return m_scrollView; } }

		/// <summary>
		/// Instantiates the prefab chosen by type and fills it through Create(type), then builds
		/// the dialog around it. The dialog reference is handed over through SettingDialogObject
		/// only after Create returns, so _dialogObject is still null while rows are being built.
		/// titleID is a SystemText key.
		/// </summary>
		public static DialogBase CreateDialog(Type type = Type.NORMAL, string titleID = "OtherTop_0003")
		{
			SettingBase settingDialog = null;
			switch (type)
			{
				case Type.NORMAL:
					settingDialog = UnityEngine.Object.Instantiate(UIManager.GetInstance().OptionSettingPrefab);
					break;
				default:
					settingDialog = UnityEngine.Object.Instantiate(UIManager.GetInstance().SettingPrefab);
					break;
			}
			settingDialog.Create(type);

			DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
			dialog.SetSize(DialogBase.Size.M);
			dialog.SetTitleLabel(Data.SystemText.Get(titleID));
			// Passes the setting object's own prefab-local position, so the dialog places the
			// content where the prefab put it.
			dialog.SetObj(settingDialog.gameObject, settingDialog.transform.localPosition);
			dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
			settingDialog.SettingDialogObject(dialog);
			return dialog;
		}
		public void		SettingDialogObject(DialogBase dialog)
		{
			_dialogObject = dialog;
		}
		/// <summary>
		/// Template prefabs that the CreateX helpers clone with NGUITools.AddChild. m_scrollView is
		/// also the default parent, and every scrollable row is linked to its UIScrollView.
		/// </summary>
		[UnityEngine.SerializeField] private UnityEngine.GameObject m_scrollView;
		[UnityEngine.SerializeField] private UnityEngine.GameObject m_itemToggle;
		[UnityEngine.SerializeField] private UnityEngine.GameObject m_itemSlider;
		[UnityEngine.SerializeField] private UnityEngine.GameObject m_itemGrid;
		[UnityEngine.SerializeField] private UnityEngine.GameObject m_itemLabel;
		[UnityEngine.SerializeField] private UnityEngine.GameObject m_itemButton;
		[UnityEngine.SerializeField] private UnityEngine.GameObject _itemSelect;
		[UnityEngine.SerializeField] private UnityEngine.GameObject m_questionButton;	// 質問ボタン

		private Type m_type;
		/// <summary>
		/// Sample voice. Start loads it, OnDestroy unloads it, and it plays each time a drag on the
		/// voice slider ends.
		/// </summary>
		private const string VOICE_NAME = "vo_test_01";

		/// <summary>
		/// Holds one entry per created row. Dictionary.Add throws on a duplicate key, so each ID
		/// can be created only once per instance, and the cloned object already exists when the
		/// throw happens. FindItem and the cross-row callbacks read rows back from here.
		/// </summary>
		private System.Collections.Generic.Dictionary<ID, Item> m_dicItems = new System.Collections.Generic.Dictionary<ID, Item>();

		/// <summary>
		/// Set by CreateDialog after Create(type) has returned, so code running during Create sees
		/// null.
		/// </summary>
		protected DialogBase _dialogObject;
		/// <summary>
		/// Starts false. AddChangeCallbackAfterEndFrame holds back its listener until this becomes
		/// true.
		/// </summary>
		protected bool		 canAddCallback;
		

		private void Start()
		{
			// Preloads the sample voice so the voice slider can play it without loading on demand.
			// OnDestroy releases it.
			GameMgr.GetIns().GetSoundMgr().LoadVoice(VOICE_NAME, null);
		}

		public virtual void Create()
		{

		}

		/// <summary>
		/// Records the type first, then runs the overridable parameterless Create, then adds the
		/// rows for that type. SCENARIO gets auto message, subtitles and the sound block. QUALITY
		/// gets the effect slider and the toggles it controls. The remaining values are routed to
		/// their own builder methods.
		/// </summary>
		public virtual void Create(Type type)
		{
			m_type = type;
			Create();
			switch (m_type)
			{
				case Type.SCENARIO:
					CreateToggle_AutoMessage(true);
					CreateToggle_MovieSubtitles(true,m_scrollView.gameObject);
					CreateSoundItem(m_scrollView.gameObject);
					break;
				case Type.VIDEOHOSTING_SETTING_RECORD:
					CreateVideoHostingSettingRecord();
					break;
				case Type.VIDEOHOSTING_SETTING_PUBLISH:
					CreateVideoHostingSettingPublish();
					break;
				case Type.VIDEOHOSTING_MENU_RECORD:
					CreateVideoHostingMenuRecord();
					break;
				case Type.VIDEOHOSTING_MENU_PUBLISH:
					CreateVideoHostingMenuPublish();
					break;
				case Type.QUALITY:
					CreateNtQuality();
					break;
				default:
					break;
			}
		}

		protected void ResetScroll()
		{
			// Calls UIScrollView.ResetPosition on the shared scroll view, which returns its
			// content to the starting offset.
			m_scrollView.GetComponent<UIScrollView>().ResetPosition();
		}

		protected virtual void OnDestroy()
		{
			GameMgr.GetIns().GetSoundMgr().UnloadVoice(VOICE_NAME);
		}

		/// <summary> サウンド設定の作成ヘルパー </summary>
		protected void CreateSoundItem(UnityEngine.GameObject parent)
		{
			// Adds the mute toggle, then the BGM, SE and voice sliders, all under parent. The
			// separator line is drawn under the toggle and the voice slider only.
			ItemToggle soundToggle = CreateToggle_Sound(true, parent);
			ItemSlider bgmSlider = AddSlider_BGM(false, parent);
			ItemSlider seSlider = AddSlider_SE(false, parent);
			ItemSlider voiceSlider = AddSlider_Voice(true, parent);

			// Each time the sound toggle changes, all three sliders switch their look to its
			// value: ON (not muted) gives the normal look, OFF the other one. At creation the
			// sliders' looks are not touched here.
			soundToggle.AddChangeCallback(
				() =>
				{
					bool isNormal = soundToggle.GetValue();
					bgmSlider.SetLooks(isNormal);
					seSlider.SetLooks(isNormal);
					voiceSlider.SetLooks(isNormal);
				});
		}

		/// <summary> 作成した項目から取得 </summary>
		public Item FindItem(ID id)
		{
			// Returns null for an ID never created on this instance. Callers use as casts and must
			// handle null.
			if (false == m_dicItems.ContainsKey(id))
			{
				return (null);
			}
			return (m_dicItems[id]);
		}

		protected ItemToggle CreateToggle(ID id, bool isDispSeparatorLine, UnityEngine.GameObject parent)
		{
			// Clones the toggle template under parent, links it to the shared scroll view, names
			// it and registers it. Repeating an ID throws from Dictionary.Add below.
			ItemToggle item = NGUITools.AddChild(parent, m_itemToggle).GetComponent<ItemToggle>();
			item.SetScrollView(m_scrollView.GetComponent<UIScrollView>());
			item.name = id.ToString();
			item.SetActive_SeparatorLine(isDispSeparatorLine);
			m_dicItems.Add(id, item);
			return (item);
		}

		protected ItemSlider CreateSlider(ID id, bool isDispSeparatorLine, UnityEngine.GameObject parent)
		{
			ItemSlider item = NGUITools.AddChild(parent, m_itemSlider).GetComponent<ItemSlider>();
			item.SetScrollView(m_scrollView.GetComponent<UIScrollView>());
			item.name = id.ToString();
			item.SetActive_SeparatorLine(isDispSeparatorLine);
			m_dicItems.Add(id, item);
			return (item);
		}

		protected ItemGrid CreateGrid(ID id, bool isDispSeparatorLine, UnityEngine.GameObject parent)
		{
			// Unlike toggles, sliders and selects, grid and button rows are not linked to the
			// scroll view.
			ItemGrid item = NGUITools.AddChild(parent, m_itemGrid).GetComponent<ItemGrid>();
			item.name = id.ToString();
			item.SetActive_SeparatorLine(isDispSeparatorLine);
			m_dicItems.Add(id, item);
			return (item);
		}

		protected ItemButton CreateButton(ID id, bool isDispSeparatorLine, UnityEngine.GameObject parent)
		{
			ItemButton item = NGUITools.AddChild(parent, m_itemButton).GetComponent<ItemButton>();
			item.name = id.ToString();
			item.SetActive_SeparatorLine(isDispSeparatorLine);
			m_dicItems.Add(id, item);
			return (item);
		}

		private ItemLabel CreateLabel(ID id, bool isDispSeparatorLine)
		{
			ItemLabel item = NGUITools.AddChild(this.m_scrollView, m_itemLabel).GetComponent<ItemLabel>();
			item.name = id.ToString();
			item.SetActive_SeparatorLine(isDispSeparatorLine);
			m_dicItems.Add(id, item);
			return (item);
		}
		
		protected ItemSelect CreateSelect(ID id, bool isDispSeparatorLine, UnityEngine.GameObject parent)
		{
			// Same pattern as CreateToggle, using the _itemSelect template.
			ItemSelect item = NGUITools.AddChild(parent, _itemSelect).GetComponent<ItemSelect>();
			item.SetScrollView(m_scrollView.GetComponent<UIScrollView>());
			item.name = id.ToString();
			item.SetActive_SeparatorLine(isDispSeparatorLine);
			m_dicItems.Add(id, item);
			return (item);
		}

		protected ItemToggle CreateToggle_ScreenFix(bool isDispSeparatorLine, UnityEngine.GameObject parent)
		{
			SystemText systemText = Data.SystemText;
			ItemToggle item = CreateToggle(ID.SCREEN_FIX, isDispSeparatorLine, parent);

			item.SetTitleLabel(systemText.Get("OtherConfig_0011"));
			// The row starts from the stored DEVICE_ORIENTATION flag. The listener is attached
			// only afterwards.
			item.SetValue(PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.DEVICE_ORIENTATION), true);
			item.AddChangeCallback(
				() =>
				{
					// Stores the flag first, then has UIManager apply the device orientation.
					PlayerPrefsWrapper.SetBool(PlayerPrefsWrapper.DEVICE_ORIENTATION, item.GetValue());
					UIManager.GetInstance().SetDeviceOrientation();
				});

			return (item);
		}

		/// <summary> 字幕表示 </summary>
		protected ItemToggle CreateToggle_MovieSubtitles(bool isDispSeparatorLine, UnityEngine.GameObject parent)
		{
			ItemToggle item = CreateToggle(ID.MOVIE_SUBTITLES, isDispSeparatorLine, parent);

			item.SetTitleLabel(Data.SystemText.Get("OtherConfig_0063")); 
			item.SetValue(PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.MOVIE_SUBTITLES), true);
			item.AddChangeCallback(
				() =>
				{
					PlayerPrefsWrapper.SetBool(PlayerPrefsWrapper.MOVIE_SUBTITLES, item.GetValue());
				});

			return (item);
		}

		/// <summary> サウンド </summary>
		private ItemToggle CreateToggle_Sound(bool isDispSeparatorLine, UnityEngine.GameObject parent)
		{
			SystemText systemText = Data.SystemText;
			ItemToggle item = CreateToggle(ID.SOUND, isDispSeparatorLine, parent);

			item.SetTitleLabel(systemText.Get("OtherConfig_0017"));
			// The row shows sound ON, which is the inverse of the stored SOUND_MUTE flag. For
			// example, a stored mute of true shows the toggle OFF.
			item.SetValue(false == PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.SOUND_MUTE), true);
			item.AddChangeCallback(
				() =>
				{
					// Inverts back: turning the toggle OFF stores mute = true and mutes all audio
					// through AllMute(true).
					bool value = (false == item.GetValue());
					PlayerPrefsWrapper.SetBool(PlayerPrefsWrapper.SOUND_MUTE, value);
					GameMgr.GetIns().GetSoundMgr().AllMute(value);
				});

			return (item);
		}

		private ItemSlider AddSlider_BGM(bool isDispSeparatorLine, UnityEngine.GameObject parent)
		{
			SystemText systemText = Data.SystemText;
			SoundMgr soundMgr = GameMgr.GetIns().GetSoundMgr();
			ItemSlider item = CreateSlider(ID.BGM, isDispSeparatorLine, parent);

			item.SetTitleLabel(systemText.Get("OtherConfig_0001"));
			// Starts from the sound manager's current BGM volume, not from PlayerPrefs. Every
			// change then writes the value both to PlayerPrefs and to the sound manager. The SE
			// and voice sliders below follow the same pattern.
			item.SetValue(soundMgr.GetBgmVolume());
			item.AddChangeCallback(
				() =>
				{
					float value = item.GetValue();
					PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.BGM_VOLUME, value);
					soundMgr.SetBgmVolume(value);
				});

			return (item);
		}

		private ItemSlider AddSlider_SE(bool isDispSeparatorLine, UnityEngine.GameObject parent)
		{
			SystemText systemText = Data.SystemText;
			SoundMgr soundMgr = GameMgr.GetIns().GetSoundMgr();
			ItemSlider item = CreateSlider(ID.SE, isDispSeparatorLine, parent);

			item.SetTitleLabel(systemText.Get("OtherConfig_0002"));
			item.SetValue(soundMgr.GetSeVolume());
			item.AddChangeCallback(
				() =>
				{
					float value = item.GetValue();
					PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.SE_VOLUME, value);
					soundMgr.SetSeVolume(value);
				});

			return (item);
		}

		private ItemSlider AddSlider_Voice(bool isDispSeparatorLine, UnityEngine.GameObject parent)
		{
			SystemText systemText = Data.SystemText;
			SoundMgr soundMgr = GameMgr.GetIns().GetSoundMgr();
			ItemSlider item = CreateSlider(ID.VOICE, isDispSeparatorLine, parent);

			item.SetTitleLabel(systemText.Get("OtherConfig_0003"));
			item.SetValue(soundMgr.GetVoiceVolume());
			item.AddChangeCallback(
				() =>
				{
					float value = item.GetValue();
					PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.VOICE_VOLUME, value);
					soundMgr.SetVoiceVolume(value);
				});
			// Volume follows every change event. The sample voice plays only once, when the drag
			// ends.
			item.AddDragFinishedCallback(
				() =>
				{
					soundMgr.PlayVoiceScenario(VOICE_NAME, 0.5f);
				});

			return (item);
		}

		/// <summary> 自動メッセージ送り </summary>
		private ItemToggle CreateToggle_AutoMessage(bool isDispSeparatorLine)
		{
			SystemText systemText = Data.SystemText;
			// Always added directly to the scroll view, whatever parent the other rows in the same
			// page use.
			ItemToggle item = CreateToggle(ID.AUTO_MESSAGE, isDispSeparatorLine, m_scrollView.gameObject);

			item.SetTitleLabel(systemText.Get("OtherConfig_0014"));
			item.SetValue(PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.AUTO_MESSAGE), true);
			item.AddChangeCallback(
				() =>
				{
					PlayerPrefsWrapper.SetBool(PlayerPrefsWrapper.AUTO_MESSAGE, item.GetValue());
				});

			return (item);
		}

		/// <summary>
		/// Maps the 0..1 slider range to quality levels 1..3. Forward: level = (int)(value *
		/// RangeNum) + 1. Back: value = (level - 1) / RangeNum.
		/// </summary>
		private const float RangeNum = 2;
		/// <summary>
		/// Separate template, cloned only by CreateEffectSlider.
		/// </summary>
		[UnityEngine.SerializeField] private UnityEngine.GameObject m_itemEffectSlider;

		/// <summary>
		/// Set true just before CreateToggle_LeaderAnimation attaches its listener. The first
		/// change callback after that skips the level-1 confirmation and clears the flag, and every
		/// later callback sees false.
		/// </summary>
		protected bool isInnderSetting;
		/// <summary>
		/// Same one-shot skip as isInnderSetting, used by the scenario effect toggle.
		/// </summary>
		protected bool isInnderSetting1;
		/// <summary>
		/// Raised by OnChangeQualityAction just before it flips the leader animation toggle. That
		/// toggle's next change callback consumes the flag and applies the value without a
		/// confirmation.
		/// </summary>
		protected bool isSetState1;
		/// <summary>
		/// Same one-shot flag for the scenario effect toggle.
		/// </summary>
		protected bool isSetState2;

		/// <summary>
		/// Static, so every instance shares it, and it keeps its value after a dialog is destroyed.
		/// The freshman master toggle and the battle class tip toggle invoke it with a bool.
		/// </summary>
		public static System.Action<bool>	OnNoviceSettingChange	= null;

		private static bool isFirstCreate = false;

		/// <summary>
		/// Builds the three-level battle effect slider. The stored level sets SHOW_BATTLE_EFFECT
		/// and the slider position at once. Finishing a drag stores the new level, behind a
		/// confirmation on low-level devices, and pushes the level into the leader animation and
		/// scenario effect toggles through OnChangeQualityAction.
		/// </summary>
		protected ItemSlider CreateSlider_BattleEffectDisplay(bool isDispSeparatorLine, UnityEngine.GameObject parent)
		{
			SystemText systemText = Data.SystemText;
			SoundMgr soundMgr = GameMgr.GetIns().GetSoundMgr();

			ItemSlider item = CreateEffectSlider(ID.BATTLE_EFFECT_DISPLAY, isDispSeparatorLine, parent);
			item.SetTitleLabel(systemText.Get("NtSimpleEffect_003"));

			Zenvalor.NtSimpleEffectMgr.GetInstance().FirstCheckDevicePerformance();
			int isStimpleBattleEffect = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.NT_SIMPLE_BATTLE_EFFECT);
			isFirstCreate = true;
			// Seeds SHOW_BATTLE_EFFECT from the stored level, then places the slider at (level -
			// 1) / 2. For example, level 2 gives 0.5 and level 3 gives 1.0.
			SetOringialEffect(isStimpleBattleEffect);
			item.SetValue((isStimpleBattleEffect - 1) / RangeNum);

			PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.NT_SIMPLE_BATTLE_EFFECT, isStimpleBattleEffect);
			// Brings the two dependent toggles in line with a new level: level 1 forces both off,
			// and levels 2 and 3 force both on. A toggle is touched only if it was created. Its
			// isSetState flag is raised only when its value will actually flip, so that toggle's
			// own listener consumes the flag instead of opening its confirmation dialog.
			System.Action<int> OnChangeQualityAction = (int curValue) =>
			{
				if (curValue == 1)
				{
					// At level 1 the leader animation pref is cleared even when no leader toggle
					// exists. In the else branch it is set only when the toggle exists.
					PlayerPrefsWrapper.SetBool(PlayerPrefsWrapper.SHOW_LEADER_ANIMATION, false);
					if (m_dicItems.ContainsKey(ID.LEADER_ANIMATION_DISPLAY))
					{
						ItemToggle leaderAnimationToggle = (ItemToggle)m_dicItems[ID.LEADER_ANIMATION_DISPLAY];
						if (leaderAnimationToggle.GetValue())
						{
							isSetState1 = true;
						}

						leaderAnimationToggle.SetValue(false, true);
					}

					if (m_dicItems.ContainsKey(ID.NT_SCENARIO_TOGGLE))
					{
						ItemToggle scene_Toggle = (ItemToggle)m_dicItems[ID.NT_SCENARIO_TOGGLE];
						PlayerPrefsWrapper.SetBool(PlayerPrefsWrapper.NT_SCENARIO_EFFECT, false);
						if (scene_Toggle.GetValue())
						{
							isSetState2 = true;
						}

						scene_Toggle.SetValue(false, true);
					}
				}
				else
				{
					if (m_dicItems.ContainsKey(ID.LEADER_ANIMATION_DISPLAY))
					{
						PlayerPrefsWrapper.SetBool(PlayerPrefsWrapper.SHOW_LEADER_ANIMATION, true);
						ItemToggle leaderAnimationToggle = (ItemToggle)m_dicItems[ID.LEADER_ANIMATION_DISPLAY];
						if (!leaderAnimationToggle.GetValue())
						{
							isSetState1 = true;
						}

						leaderAnimationToggle.SetValue(true, true);
					}

					if (m_dicItems.ContainsKey(ID.NT_SCENARIO_TOGGLE))
					{
						PlayerPrefsWrapper.SetBool(PlayerPrefsWrapper.NT_SCENARIO_EFFECT, true);
						ItemToggle scene_Toggle = (ItemToggle)m_dicItems[ID.NT_SCENARIO_TOGGLE];
						if (!scene_Toggle.GetValue())
						{
							isSetState2 = true;
						}

						scene_Toggle.SetValue(true, true);
					}
				}
			};

			// Tip label under the slider, kept in step with the level by ToggleByCurValue.
			UILabel ntSimpleTips = item.m_NtSimpleEffectTips;
			ntSimpleTips.gameObject.SetActive(true);
			ToggleByCurValue(isStimpleBattleEffect, ntSimpleTips);
			item.AddDragFinishedCallback(
				() =>
				{
					float sliderFloat = item.GetValue();
					// Converts the released position to a level, e.g. 0.5 gives (int)1.0 + 1 = 2
					// and 0.4 gives (int)0.8 + 1 = 1. Because of truncation, an unstepped value
					// reaches 3 only at exactly 1.0.
					int curValue = (int) (sliderFloat * RangeNum) + 1;
					// Under IsBanshuOpen the stored level is set to 2 and the handler returns.
					// There is no tip update and no toggle sync.
					if (Cute.Certification.IsBanshuOpen)
					{
						PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.NT_SIMPLE_BATTLE_EFFECT, 2);
						return;
					}
					const int minValue = 1;
					bool isLowLevel = Zenvalor.NtSimpleEffectMgr.GetInstance().isLowLevelMachine();
					// Level stored before this drag. It is used to detect a real change and to
					// restore the slider on cancel.
					int lastValue = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.NT_SIMPLE_BATTLE_EFFECT);
					// 低端机，且高设置 确认框
					if (curValue > minValue && isLowLevel)
					{
						// OnShowConfirmDialog only builds the dialog and returns, so the tip
						// update and toggle sync below run at once with curValue. Confirm then
						// only stores curValue. Cancel moves the slider back to lastValue and
						// re-fires its change event, so SHOW_BATTLE_EFFECT follows lastValue; if
						// the level had differed, it also re-syncs the toggles to lastValue.
						OnShowConfirmDialog(() =>
						{
							PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.NT_SIMPLE_BATTLE_EFFECT,
								curValue);
						}, () =>
						{
							item.SetValue((lastValue - 1) / RangeNum);
							item.DoOnChange();
							ToggleByCurValue(lastValue, ntSimpleTips);
							if (lastValue != curValue)
							{
								OnChangeQualityAction(lastValue);
							}
						});
					}
					else
					{
						// Level 1 is always stored directly. Higher levels are stored directly
						// only when isLowLevelMachine is false.
						PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.NT_SIMPLE_BATTLE_EFFECT,
							curValue);
					}

					ToggleByCurValue(curValue, ntSimpleTips);
					if (lastValue != curValue)
					{
						OnChangeQualityAction(curValue);
					}
				});

			// Change handler. It only updates SHOW_BATTLE_EFFECT for the level at the current
			// position, or for level 2 under IsBanshuOpen. The stored level itself is written only
			// by the drag-finished handler.
			item.AddChangeCallback(
				() =>
				{
					float sliderFloat = item.GetValue();
					int curValue = (int) (sliderFloat * RangeNum) + 1;
					if (Cute.Certification.IsBanshuOpen)
					{
						SetOringialEffect(2);
						return;
					}

					SetOringialEffect(curValue);
				});

			// Replaces the question mark action CreateEffectSlider attached, with the same URL
			// key.
			item.SetQuestionMarkCallback(() =>
			{
				UnityEngine.Application.OpenURL(Data.SystemText.Get("Nt_Url_020"));
			});

			return item;
		}

		private void ToggleByCurValue(int curValue, UILabel ntSimpleTips)
		{
			// Unity object truthiness: a missing or destroyed label skips the update. Any level
			// other than 1, 2 or 3 also leaves the text as it is.
			if (ntSimpleTips)
			{
				SystemText systemText = Data.SystemText;
				if (curValue == 1)
				{
					ntSimpleTips.text = systemText.Get("NtSimpleEffect_010");
				}
				else if (curValue == 2)
				{
					ntSimpleTips.text = systemText.Get("NtSimpleEffect_011");
				}
				else if (curValue == 3)
				{
					ntSimpleTips.text = systemText.Get("NtSimpleEffect_012");
				}
			}
		}

		private void SetOringialEffect(int curVaule)
		{
			// Only level 3 turns SHOW_BATTLE_EFFECT off. Levels 1 and 2 turn it on.
			PlayerPrefsWrapper.SetBool(PlayerPrefsWrapper.SHOW_BATTLE_EFFECT, curVaule != 3);
		}

		/// <summary>
		/// Builds the shared confirmation dialog and returns immediately; the actions run later,
		/// when the user answers. Button 1 runs confirmFunc and button 2 runs onCancelFunc.
		/// </summary>
		protected void OnShowConfirmDialog(System.Action confirmFunc, System.Action onCancelFunc)
		{
			SystemText systemText = Data.SystemText;
			DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
			dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_GrayBtn);
			dialog.SetButtonText(systemText.Get("Common_0004"),systemText.Get("Common_0053"));
			dialog.SetTextAlignment(NGUIText.Alignment.Center);
			dialog.SetTitleLabel(systemText.Get("NtSimpleEffect_002"));
			dialog.SetText(systemText.Get("NtSimpleEffect_001"), false);
			dialog.SetPanelDepth(2000);

			dialog.onPushButton1 = confirmFunc;
			dialog.onPushButton2 = onCancelFunc;
			// Closing without choosing a button counts as cancel, so the caller's revert still
			// runs.
			dialog.onCloseWithoutSelect = () =>
			{
				onCancelFunc.Call();
			};
		}

		protected ItemSlider CreateEffectSlider(ID id, bool isDispSeparatorLine, UnityEngine.GameObject parent)
		{
			// Like CreateSlider, but cloned from m_itemEffectSlider, and its question mark opens
			// the URL stored under a SystemText key.
			ItemSlider item = NGUITools.AddChild(parent, m_itemEffectSlider).GetComponent<ItemSlider>();
			item.SetScrollView(m_scrollView.GetComponent<UIScrollView>());
			item.name = id.ToString();
			item.SetActive_SeparatorLine(isDispSeparatorLine);
			item.SetQuestionMarkCallback(() =>
				{
					UnityEngine.Application.OpenURL(Data.SystemText.Get("Nt_Url_020"));
				});

			m_dicItems.Add(id, item);
			return (item);
		}

		/// <summary>
		/// Scenario effect toggle. When the stored level is 1 and the user turns it on, nothing is
		/// stored until the dialog is answered. Confirm saves the toggle value; cancel turns the
		/// toggle off and stores 0.
		/// </summary>
		protected ItemToggle CreateToggle_ScenarioEffect(bool isDispSeparatorLine, UnityEngine.GameObject parent)
		{
			SystemText systemText = Data.SystemText;
			ItemToggle item = CreateToggle(ID.NT_SCENARIO_TOGGLE, isDispSeparatorLine, parent);
			item.SetTitleLabel(systemText.Get("NtSimpleEffect_021"));

			bool isToggle = PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.NT_SCENARIO_EFFECT);
			item.SetValue(isToggle, true);
			int isStimpleBattleEffect = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.NT_SIMPLE_BATTLE_EFFECT);
			System.Action ConfirmCallBack = () =>
			{
				PlayerPrefsWrapper.SetBool(PlayerPrefsWrapper.NT_SCENARIO_EFFECT, item.GetValue());
			};
			System.Action CancelCallBack = () =>
			{
				item.SetValue(false, true);
				PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.NT_SCENARIO_EFFECT, 0);
			};

			isInnderSetting1 = true;
			item.AddChangeCallback(
				() =>
				{
					// This flip was made by OnChangeQualityAction, which already wrote the pref,
					// so the flag is consumed and nothing else happens.
					if (isSetState2)
					{
						isSetState2 = false;
						return;
					}
					int location = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.NT_SIMPLE_BATTLE_EFFECT);
					// Asks only when turning ON at level 1, after the first callback. Turning OFF,
					// or any other level, is stored directly.
					if (!isInnderSetting1 && location == 1 && item.GetValue())
					{
						isInnderSetting1 = false;
						OnShowConfirmDialog(ConfirmCallBack, CancelCallBack);
						return;
					}
					isInnderSetting1 = false;
					PlayerPrefsWrapper.SetBool(PlayerPrefsWrapper.NT_SCENARIO_EFFECT, item.GetValue());
				});

			return item;
		}

		/// <summary>
		/// Waits, possibly over many frames, until canAddCallback is true, then attaches callback.
		/// Value changes made before that run no listener. If the object is destroyed first, Unity
		/// stops the coroutine and the listener is never attached.
		/// </summary>
		protected System.Collections.IEnumerator AddChangeCallbackAfterEndFrame(ItemToggle item, EventDelegate.Callback callback)
		{
			yield return new UnityEngine.WaitUntil(() => { return this.canAddCallback; });
			item.AddChangeCallback(callback);
		}

		/// <summary>
		/// Master freshman tutorial toggle, seeded from IsFreshMan(ANY). Changing it switches type
		/// ALL to the new value and copies the value onto the four child toggles. All four children
		/// must already exist, because the FindItem results are used without null checks.
		/// </summary>
		protected ItemToggle CreateToggle_NtFreshMan(bool isDispSeparatorLine, UnityEngine.GameObject parent)
		{
			SystemText systemText = Data.SystemText;
			ItemToggle item = CreateToggle(ID.NT_FRESHMAN_TOGGLE, isDispSeparatorLine, parent);
			item.SetTitleLabel(systemText.Get("Nt_FreshMan_100"));
			item.SetValue(NtFreshManTutorial.GetInstance().IsFreshMan(NtFreshManTutorial.FreshManType.ANY), true);

			// 下级开关的初始化会触发本开关的EVENT，导致状态紊乱，要schedule几帧之后再赋予监听器
			StartCoroutine(
				AddChangeCallbackAfterEndFrame(
					item, 
						() =>
						{
							bool value = item.GetValue();
							NtFreshManTutorial.GetInstance().ToggleFreshman(NtFreshManTutorial.FreshManType.ALL, value);
							ItemToggle	childOfItem = this.FindItem(ID.NT_FRESHMAN_SELECT_CLASS) as ItemToggle;
							childOfItem.SetValue(value, false);

							childOfItem = this.FindItem(ID.NT_FRESHMAN_STORY) as ItemToggle;
							childOfItem.SetValue(value, false);

							childOfItem = this.FindItem(ID.NT_FRESHMAN_BATTLE_CLASS_TIP) as ItemToggle;
							childOfItem.SetValue(value, false);

							childOfItem = this.FindItem(ID.NT_FRESHMAN_BATTLE_FAILED_TIP) as ItemToggle;
							childOfItem.SetValue(value, false);

							if(null != OnNoviceSettingChange)
							{
								// Passes the battle failed tip child's current value, since
								// childOfItem last points at that row.
								OnNoviceSettingChange.Call(childOfItem.GetValue());
							}
						}
			));

			return item;
		}

		/// <summary>
		/// Child toggle for one tutorial type. After storing its own state, it refreshes the master
		/// toggle from IsFreshMan(ANY). The other children below follow the same pattern.
		/// </summary>
		protected ItemToggle CreateToggle_NtFreshMan_Select_Class(bool isDispSeparatorLine, UnityEngine.GameObject parent)
		{
			ItemToggle item = CreateToggle(ID.NT_FRESHMAN_SELECT_CLASS, isDispSeparatorLine, parent);
			item.SetTitleLabel(Data.SystemText.Get("Nt_FreshMan_96"));
			item.SetValue(NtFreshManTutorial.GetInstance().IsFreshMan(NtFreshManTutorial.FreshManType.SELELCT_CLASS), true);
			// Moves the title to the x position shared by all sub-option rows.
			item.SetTitleTextLocalPos(CHILD_STATE_LABEL_POS);

			StartCoroutine(
				AddChangeCallbackAfterEndFrame(
					item, 
						() =>
						{
							NtFreshManTutorial.GetInstance().ToggleFreshman(NtFreshManTutorial.FreshManType.SELELCT_CLASS, item.GetValue());

							ItemToggle	parentItem = this.FindItem(ID.NT_FRESHMAN_TOGGLE) as ItemToggle;
							parentItem.SetValue(NtFreshManTutorial.GetInstance().IsFreshMan(NtFreshManTutorial.FreshManType.ANY), false);
						}
			));
			return item;
		}

		protected ItemToggle CreateToggle_NtFreshMan_Story(bool isDispSeparatorLine, UnityEngine.GameObject parent)
		{
			ItemToggle item = CreateToggle(ID.NT_FRESHMAN_STORY, isDispSeparatorLine, parent);
			item.SetTitleLabel(Data.SystemText.Get("Nt_FreshMan_97"));
			item.SetValue(NtFreshManTutorial.GetInstance().IsFreshMan(NtFreshManTutorial.FreshManType.STORY), true);
			item.SetTitleTextLocalPos(CHILD_STATE_LABEL_POS);

			StartCoroutine(
				AddChangeCallbackAfterEndFrame(
					item, 
						() =>
						{
							NtFreshManTutorial.GetInstance().ToggleFreshman(NtFreshManTutorial.FreshManType.STORY, item.GetValue());

							ItemToggle	parentItem = this.FindItem(ID.NT_FRESHMAN_TOGGLE) as ItemToggle;
							parentItem.SetValue(NtFreshManTutorial.GetInstance().IsFreshMan(NtFreshManTutorial.FreshManType.ANY), false);
						}
			));
			return item;
		}

		protected ItemToggle CreateToggle_NtFreshMan_Battle_Class_Tip(bool isDispSeparatorLine, UnityEngine.GameObject parent)
		{
			ItemToggle item = CreateToggle(ID.NT_FRESHMAN_BATTLE_CLASS_TIP, isDispSeparatorLine, parent);
			item.SetTitleLabel(Data.SystemText.Get("Nt_FreshMan_98"));
			item.SetValue(NtFreshManTutorial.GetInstance().IsFreshMan(NtFreshManTutorial.FreshManType.BATTLE_CLASS_TIP), true);
			item.SetTitleTextLocalPos(CHILD_STATE_LABEL_POS);

			StartCoroutine(
				AddChangeCallbackAfterEndFrame(
					item, 
						() =>
						{
							// Unlike the other children, this one also invokes
							// OnNoviceSettingChange with its own value.
							NtFreshManTutorial.GetInstance().ToggleFreshman(NtFreshManTutorial.FreshManType.BATTLE_CLASS_TIP, item.GetValue());

							if(null != OnNoviceSettingChange)
							{
								OnNoviceSettingChange.Call(item.GetValue());
							}

							ItemToggle	parentItem = this.FindItem(ID.NT_FRESHMAN_TOGGLE) as ItemToggle;
							parentItem.SetValue(NtFreshManTutorial.GetInstance().IsFreshMan(NtFreshManTutorial.FreshManType.ANY), false);
						}
			));

			return item;
		}

		protected ItemToggle CreateToggle_NtFreshMan_Battle_Failed_Tip(bool isDispSeparatorLine, UnityEngine.GameObject parent)
		{
			ItemToggle item = CreateToggle(ID.NT_FRESHMAN_BATTLE_FAILED_TIP, isDispSeparatorLine, parent);
			item.SetTitleLabel(Data.SystemText.Get("Nt_FreshMan_110"));
			item.SetValue(NtFreshManTutorial.GetInstance().IsFreshMan(NtFreshManTutorial.FreshManType.BATTLE_FAILED_TIP), true);
			item.SetTitleTextLocalPos(CHILD_STATE_LABEL_POS);
			// Forces the separator line on, overriding isDispSeparatorLine.
			item.SetActive_SeparatorLine(true);

			StartCoroutine(
				AddChangeCallbackAfterEndFrame(
					item, 
						() =>
						{
							NtFreshManTutorial.GetInstance().ToggleFreshman(NtFreshManTutorial.FreshManType.BATTLE_FAILED_TIP, item.GetValue());

							ItemToggle	parentItem = this.FindItem(ID.NT_FRESHMAN_TOGGLE) as ItemToggle;
							parentItem.SetValue(NtFreshManTutorial.GetInstance().IsFreshMan(NtFreshManTutorial.FreshManType.ANY), false);
						}
			));

			return item;
		}

		/// <summary> LeaderAnimationDisplay </summary>
		protected ItemToggle CreateToggle_LeaderAnimation(bool isDispSeparatorLine)
		{
			// Leader animation toggle, always placed in the scroll view. Like the scenario toggle,
			// it asks before turning ON at level 1. In the Battle scene it also applies the value
			// to both the player's and the enemy's class character.
			SystemText systemText = Data.SystemText;
			ItemToggle item = CreateToggle(ID.LEADER_ANIMATION_DISPLAY, isDispSeparatorLine, m_scrollView.gameObject);

			item.SetTitleLabel(systemText.Get("OtherConfig_0031"));
			item.SetValue(PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.SHOW_LEADER_ANIMATION), true);
			int isStimpleBattleEffect = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.NT_SIMPLE_BATTLE_EFFECT);
			// Confirm stores the value and, in battle, applies it to both leaders right away. The
			// other paths queue the same update through VfxMgr as a sequential effect instead.
			System.Action ConfirmCallBack = () =>
			{
				PlayerPrefsWrapper.SetBool(PlayerPrefsWrapper.SHOW_LEADER_ANIMATION, item.GetValue());
				if (ToolboxGame.UIManager.IsCurrentScene(UIManager.ViewScene.Battle))
				{
					BattleManagerBase.GetIns().BattlePlayer.Class.ClassBattleCardView.ClassCharacter.SetAnimationEnable(
						PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.SHOW_LEADER_ANIMATION));
					BattleManagerBase.GetIns().BattleEnemy.Class.ClassBattleCardView.ClassCharacter.SetAnimationEnable(
						PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.SHOW_LEADER_ANIMATION));
				}
			};
			// Cancel turns the toggle off and stores false. In battle it also queues turning off
			// both leaders' animation.
			System.Action CancelCallBack = () =>
			{
				item.SetValue(false, true);
				PlayerPrefsWrapper.SetBool(PlayerPrefsWrapper.SHOW_LEADER_ANIMATION, false);
				PlayerPrefsWrapper.SetBool(PlayerPrefsWrapper.SHOW_LEADER_ANIMATION, item.GetValue());
				if (ToolboxGame.UIManager.IsCurrentScene(UIManager.ViewScene.Battle))
				{
					bool isAnimation = PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.SHOW_LEADER_ANIMATION);
					BattleManagerBase.GetIns().VfxMgr.RegisterSequentialVfx(Wizard.Battle.View.Vfx.InstantVfx.Create(() =>
					{
						BattleManagerBase.GetIns().BattlePlayer.Class.ClassBattleCardView
							.ClassCharacter.SetAnimationEnable(isAnimation);
						BattleManagerBase.GetIns().BattleEnemy.Class.ClassBattleCardView
							.ClassCharacter.SetAnimationEnable(isAnimation);
					}));
				}
			};

			isInnderSetting = true;
			item.AddChangeCallback(
				() =>
				{
					// This flip was made by OnChangeQualityAction: it is stored and applied
					// without asking, and the flag is consumed.
					if (isSetState1)
					{
						isSetState1 = false;
						PlayerPrefsWrapper.SetBool(PlayerPrefsWrapper.SHOW_LEADER_ANIMATION, item.GetValue());
						if (ToolboxGame.UIManager.IsCurrentScene(UIManager.ViewScene.Battle))
						{
							bool isAnimation = PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.SHOW_LEADER_ANIMATION);
							BattleManagerBase.GetIns().VfxMgr.RegisterSequentialVfx(Wizard.Battle.View.Vfx.InstantVfx.Create(
								() =>
								{
									BattleManagerBase.GetIns().BattlePlayer.Class.ClassBattleCardView
										.ClassCharacter.SetAnimationEnable(isAnimation);
									BattleManagerBase.GetIns().BattleEnemy.Class.ClassBattleCardView
										.ClassCharacter.SetAnimationEnable(isAnimation);
								}));
						}

						return;
					}

					int location = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.NT_SIMPLE_BATTLE_EFFECT);
					// Same rule as the scenario toggle: ask only when turning ON at level 1, after
					// the first callback.
					if (!isInnderSetting && location == 1 && item.GetValue())
					{
						isInnderSetting = false;
						OnShowConfirmDialog(ConfirmCallBack, CancelCallBack);
						return;
					}

					isInnderSetting = false;
					PlayerPrefsWrapper.SetBool(PlayerPrefsWrapper.SHOW_LEADER_ANIMATION, item.GetValue());
					if (ToolboxGame.UIManager.IsCurrentScene(UIManager.ViewScene.Battle))
					{
						bool isAnimation = PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.SHOW_LEADER_ANIMATION);
						BattleManagerBase.GetIns().VfxMgr.RegisterSequentialVfx(Wizard.Battle.View.Vfx.InstantVfx.Create(() =>
						{
							BattleManagerBase.GetIns().BattlePlayer.Class.ClassBattleCardView
								.ClassCharacter.SetAnimationEnable(isAnimation);
							BattleManagerBase.GetIns().BattleEnemy.Class.ClassBattleCardView
								.ClassCharacter.SetAnimationEnable(isAnimation);
						}));
					}
				});

			return item;
		}

		protected ItemToggle CreateToggleBattleLightEffect(bool isDispSeparatorLine)
		{
			// Builds the effect slider and always returns null. Reach the slider through
			// FindItem(ID.BATTLE_EFFECT_DISPLAY).
			CreateSlider_BattleEffectDisplay(isDispSeparatorLine, m_scrollView.gameObject);
			return null;
		}

		/// <summary>
		/// Quality page: the slider first, then the two toggles it drives. The slider's sync action
		/// looks the toggles up by ID only when a drag ends, so they exist by then even though they
		/// are created after it.
		/// </summary>
		protected virtual void CreateNtQuality()
		{
			CreateToggleBattleLightEffect(true);
			CreateToggle_LeaderAnimation(true);
			CreateToggle_ScenarioEffect(true, m_scrollView.gameObject);
		}

		private void CreateVideoHostingSettingRecord()
		{

		}

		private void CreateVideoHostingSettingPublish()
		{
		}

		private void CreateVideoHostingMenuRecord()
		{

		}

		private void CreateVideoHostingMenuPublish()
		{

		}

		private void CreateSetting_Publish_NicoNico()
		{
			CreateToggle_PublishMode(true);
			CreateToggle_EnemyNameDisplay(true);
		}

		private void CreateSetting_Record_NicoNico()
		{
			CreateToggle_RecordMode(true);
			CreateToggle_RecordFaceCamera(true);
			CreateToggle_RecordMicrophone(true);
			CreateToggle_RecordPauseInMenu(true);
			CreateToggle_EnemyNameDisplay(true);
		}

		private void CreateMenu_Record_NicoNico_iOS()
		{
			ItemGrid grid = CreateGrid_RecordButton(true);
			CreateButton_RecordPlayPause(false, grid.GetUIGrid().gameObject);
			CreateButton_RecordStop(false, grid.GetUIGrid().gameObject);
			CreateToggle_RecordPauseInMenu(true);
			CreateToggle_EnemyNameDisplay(true);
			CreateSlider_RecordMicrophoneGain(false);
		}

		private void CreateSetting_Record_EveryPlay_iOS()
		{
			CreateToggle_RecordMode(true);
			CreateToggle_RecordFaceCamera(true);
			CreateToggle_RecordMicrophone(true);
			CreateToggle_RecordPauseInMenu(true);
			CreateToggle_EnemyNameDisplay(true);
		}

		private void CreateSetting_Record_EveryPlay_Android()
		{
			CreateToggle_RecordMode(true);
			CreateToggle_RecordPauseInMenu(true);
			CreateToggle_EnemyNameDisplay(true);
		}

		private void CreateMenu_Record_EveryPlay_iOS()
		{
			ItemGrid grid = CreateGrid_RecordButton(true);
			CreateButton_RecordPlayPause(false, grid.GetUIGrid().gameObject);
			CreateButton_RecordStop(false, grid.GetUIGrid().gameObject);
			CreateToggle_RecordPauseInMenu(true);
			CreateToggle_EnemyNameDisplay(true);
		}

		private void CreateMenu_Record_EveryPlay_Android()
		{
			ItemGrid grid = CreateGrid_RecordButton(true);
			CreateButton_RecordPlayPause(false, grid.GetUIGrid().gameObject);
			CreateButton_RecordStop(false, grid.GetUIGrid().gameObject);
			CreateToggle_RecordPauseInMenu(true);
			CreateToggle_EnemyNameDisplay(true);
		}

		private ItemToggle CreateToggle_EnemyNameDisplay(bool isDispSeparatorLine)
		{
			SystemText systemText = Data.SystemText;
			// Sub-option row (child title position, button disabled) mirroring the
			// EnemyNameDisplay flag kept by VideoHostingUtil.
			ItemToggle item = CreateToggle(ID.ENEMYNAME_DISPLAY, isDispSeparatorLine, SingleTabRoot);

			item.SetTitleLabel(systemText.Get("VideoHosting_0013"));
			item.SetTitleTextLocalPos(CHILD_STATE_LABEL_POS);
			item.SetButtonEnable(false);
			item.SetValue(VideoHostingUtil.GetOptionFlagFromPlayerPrefs(VideoHostingUtil.Option.EnemyNameDisplay), true);
			item.AddChangeCallback(
				() =>
				{
					VideoHostingUtil.SetOptionFlagFromPlayerPrefs(
						VideoHostingUtil.Option.EnemyNameDisplay, item.GetValue());
				});

			return (item);
		}

		private ItemToggle CreateToggle_RecordMode(bool isDispSeparatorLine)
		{
			SystemText systemText = Data.SystemText;
			// Record mode toggle with ON/OFF state text and its own check sprites. Turning it on
			// also clears publish mode. Either way it updates the look of the four record
			// sub-options (any that were not created are skipped), calls CheckAndCreateHUD for
			// Home and re-applies camera and microphone use.
			ItemToggle item = CreateToggle(ID.RECORD_MODE, isDispSeparatorLine, SingleTabRoot);

			item.SetTitleLabel(systemText.Get("VideoHosting_0006"));
			item.SetStateText(systemText.Get("VideoHosting_0010"), systemText.Get("VideoHosting_0011"));
			item.SetActive_StateText(true);
			item.SetButtonEnable(false);
			item.SetToggleLocalPos(RECORDMODE_TOGGLE_POS);
			item.SetStateTextLocalPos(RECORDMODE_STATELABEL_POS);
			item.SetSpriteONName("btn_check_03_on",true,true);
			item.SetSpriteOFFName("btn_check_03_off", true, true);
			item.SetValue(VideoHostingUtil.GetRecordModeEnable(), true);
			item.AddChangeCallback(
				() =>
				{
					bool recordModeEnable = item.GetValue();
					VideoHostingUtil.SetRecordModeEnable(recordModeEnable);
					if (recordModeEnable)
					{
						VideoHostingUtil.SetPublishModeEnable(false);
					}

					_SetItemToggleLooks(ID.RECORD_FACECAMERA, recordModeEnable);
					_SetItemToggleLooks(ID.RECORD_MICROPHONE, recordModeEnable);
					_SetItemToggleLooks(ID.ENEMYNAME_DISPLAY, recordModeEnable);
					_SetItemToggleLooks(ID.RECORD_PAUSE_IN_MENU, recordModeEnable);

					VideoHostingUtil.CheckAndCreateHUD(VideoHostingUtil.HUDScene.Home);
					UpdateRecordingFaceCameraStatus();
				});

			return (item);
		}

		private ItemButton CreateButton_RecordPlayPause(bool isDispSeparatorLine, UnityEngine.GameObject parent)
		{
			// One button for both pause and resume. While recording is running and not paused, a
			// press pauses it; otherwise it resumes and closes the latest dialog. The label and
			// icon are refreshed after each press.
			ItemButton item = CreateButton(ID.RECORD_PAUSE, isDispSeparatorLine, parent);

			item.SetSpriteName("btn_common_04_m_off",true,true);
			item.SetSpriteNameOnPress("btn_common_04_m_on");
			item.SetActive_SpriteOnButton(true);
			ChangeSpriteNameRecordPlayPause(item);
			item.SetLabelPos(LABEL_POS_RECORD_PLAYPAUSE);
			item.SetSpriteOnButtonPos(SPRITE_POS_RECORD_PLAYPAUSE);
			item.AddChangeCallback(
				() =>
				{
					GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
					if (SingletonMonoBehaviour<VideoHostingManager>.instance.IsRecording()
						&& false == SingletonMonoBehaviour<VideoHostingManager>.instance.IsRecordingPause())
					{
						SingletonMonoBehaviour<VideoHostingManager>.instance.PauseRecording();
					}
					else
					{
						SingletonMonoBehaviour<VideoHostingManager>.instance.ResumeRecording();
						UIManager.GetInstance().CloseLatestDialog();
					}

					ChangeSpriteNameRecordPlayPause(item);
				});

			return (item);
		}

		private void ChangeSpriteNameRecordPlayPause(ItemButton item)
		{
			// Label and icon follow the recording state: running and not paused shows
			// VideoHosting_0030 with icon_button_rec_stop, anything else shows VideoHosting_0031
			// with icon_button_rec_resume.
			if (SingletonMonoBehaviour<VideoHostingManager>.instance.IsRecording()
				&& false == SingletonMonoBehaviour<VideoHostingManager>.instance.IsRecordingPause())
			{
				item.SetValue(Data.SystemText.Get("VideoHosting_0030"));
				item.SetSpriteOnButtonName("icon_button_rec_stop", true);
			}
			else
			{
				item.SetValue(Data.SystemText.Get("VideoHosting_0031"));
				item.SetSpriteOnButtonName("icon_button_rec_resume", true);
			}
		}

		private ItemButton CreateButton_RecordStop(bool isDispSeparatorLine, UnityEngine.GameObject parent)
		{
			SystemText systemText = Data.SystemText;
			ItemButton item = CreateButton(ID.RECORD_STOP, isDispSeparatorLine, parent);

			item.SetValue(systemText.Get("VideoHosting_0020"));
			item.SetSpriteName("btn_common_02_m_off",true,true);
			item.SetSpriteNameOnPress("btn_common_02_m_on");
			item.SetSpriteOnButtonName("icon_button_rec_end",true);
			item.SetActive_SpriteOnButton(true);
			item.SetLabelPos(LABEL_POS_RECORD_STOP);
			item.SetSpriteOnButtonPos(SPRITE_POS_RECORD_STOP);
			item.AddChangeCallback(
				() =>
				{
					// A press does nothing unless recording. Otherwise it stops recording and
					// opens the stop dialog, with upload allowed only if the current HUD scene
					// permits it. It then closes the HUD's setting menu.
					if (SingletonMonoBehaviour<VideoHostingManager>.instance.IsRecording())
					{
						GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
						SingletonMonoBehaviour<VideoHostingManager>.instance.StopRecording();

						bool uploadEnable
							= VideoHostingUtil.CheckHUDSceneUploadEnable(VideoHostingUtil.GetHUDScene());
						VideoHostingUtil.CreateDialogStopRecording(uploadEnable, false);

						UIManager.GetInstance().GetVideoHostingHUD().CloseSettingMenuDialog();
					}
				});

			return (item);
		}

		private ItemToggle CreateToggle_RecordFaceCamera(bool isDispSeparatorLine)
		{
			SystemText systemText = Data.SystemText;
			// Face camera option row. Each change stores the flag and re-applies camera and
			// microphone use. The microphone row below works the same way.
			ItemToggle item = CreateToggle(ID.RECORD_FACECAMERA, isDispSeparatorLine, SingleTabRoot);

			item.SetTitleLabel(systemText.Get("VideoHosting_0015"));
			item.SetTitleTextLocalPos(CHILD_STATE_LABEL_POS);
			item.SetButtonEnable(false);
			item.SetValue(VideoHostingUtil.GetOptionFlagFromPlayerPrefs(VideoHostingUtil.Option.UseRecordingFaceCamera), true);
			item.AddChangeCallback(
				() =>
				{
					VideoHostingUtil.SetOptionFlagFromPlayerPrefs(
						VideoHostingUtil.Option.UseRecordingFaceCamera, item.GetValue());
					UpdateRecordingFaceCameraStatus();
				});

			return (item);
		}

		private ItemToggle CreateToggle_RecordMicrophone(bool isDispSeparatorLine)
		{
			SystemText systemText = Data.SystemText;
			ItemToggle item = CreateToggle(ID.RECORD_MICROPHONE, isDispSeparatorLine, SingleTabRoot);

			item.SetTitleLabel(systemText.Get("VideoHosting_0016"));
			item.SetTitleTextLocalPos(CHILD_STATE_LABEL_POS);
			item.SetButtonEnable(false);
			item.SetValue(VideoHostingUtil.GetOptionFlagFromPlayerPrefs(VideoHostingUtil.Option.UseRecordingMicrophone), true);
			item.AddChangeCallback(
				() =>
				{
					VideoHostingUtil.SetOptionFlagFromPlayerPrefs(
						VideoHostingUtil.Option.UseRecordingMicrophone, item.GetValue());
					UpdateRecordingFaceCameraStatus();
				});

			return (item);
		}

		private void UpdateRecordingFaceCameraStatus()
		{
			// Camera and microphone are on only while record mode is on and their own option is
			// set. For example, with record mode off the manager gets false, false whatever the
			// options say. The face camera window is hidden on every call.
			bool useCamera = VideoHostingUtil.GetRecordModeEnable()
				&& VideoHostingUtil.GetOptionFlagFromPlayerPrefs(VideoHostingUtil.Option.UseRecordingFaceCamera);
			bool useMicrophone = VideoHostingUtil.GetRecordModeEnable()
				&& VideoHostingUtil.GetOptionFlagFromPlayerPrefs(VideoHostingUtil.Option.UseRecordingMicrophone);
			SingletonMonoBehaviour<VideoHostingManager>.instance.SetRecordingFaceCameraMicrophoneStatus(
				useCamera, useMicrophone);
			SingletonMonoBehaviour<VideoHostingManager>.instance.SetFaceCameraWindowVisible(false);
		}

		private ItemSlider CreateSlider_RecordMicrophoneGain(bool isDispSeparatorLine)
		{
			SystemText systemText = Data.SystemText;
			// Gain slider seeded from VIDEOHOSTING_MICROPHONE_GAIN. Each change stores the value
			// and passes it to the recording manager.
			ItemSlider item = CreateSlider(ID.RECORD_MICROPHONE_GAIN, isDispSeparatorLine, SingleTabRoot);

			item.SetTitleLabel(systemText.Get("VideoHosting_0033"));
			item.SetLooks(true);
			item.SetValue(
				PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.VIDEOHOSTING_MICROPHONE_GAIN));
			item.AddChangeCallback(
				() =>
				{
					float value = item.GetValue();
					PlayerPrefsWrapper.SetValue(
						PlayerPrefsWrapper.VIDEOHOSTING_MICROPHONE_GAIN, value);
					SingletonMonoBehaviour<VideoHostingManager>.instance.SetRecordingMicrophoneGain(value);
				});

			return (item);
		}

		private ItemToggle CreateToggle_RecordPauseInMenu(bool isDispSeparatorLine)
		{
			SystemText systemText = Data.SystemText;
			// Sub-option row mirroring the RecordPauseInMenu flag.
			ItemToggle item = CreateToggle(ID.RECORD_PAUSE_IN_MENU, isDispSeparatorLine, SingleTabRoot);

			item.SetTitleLabel(systemText.Get("VideoHosting_0017"));
			item.SetTitleTextLocalPos(CHILD_STATE_LABEL_POS);
			item.SetButtonEnable(false);
			item.SetValue(
				VideoHostingUtil.GetOptionFlagFromPlayerPrefs(VideoHostingUtil.Option.RecordPauseInMenu), true);
			item.AddChangeCallback(
				() =>
				{
					VideoHostingUtil.SetOptionFlagFromPlayerPrefs(
						VideoHostingUtil.Option.RecordPauseInMenu, item.GetValue());
				});

			return (item);
		}

		private ItemGrid CreateGrid_RecordButton(bool isDispSeparatorLine)
		{
			// Horizontal grid with 300-unit cells, added straight to the scroll view. The record
			// buttons are parented to its UIGrid so they line up side by side.
			ItemGrid item = CreateGrid(ID.RECORD_BUTTON_GRID, isDispSeparatorLine, m_scrollView);
			item.SetArangement(UIGrid.Arrangement.Horizontal);
			item.SetCellWidth(300f);

			return (item);
		}

		private ItemToggle CreateToggle_PublishMode(bool isDispSeparatorLine)
		{
			SystemText systemText = Data.SystemText;
			// Publish mode toggle, built like the record mode toggle. Turning it on clears record
			// mode and re-applies camera and microphone use, which then resolves to off for both.
			// Only the enemy name row changes its look here.
			ItemToggle item = CreateToggle(ID.PUBLISH_MODE, isDispSeparatorLine, SingleTabRoot);

			item.SetTitleLabel(systemText.Get("VideoHosting_0009"));
			item.SetStateText(systemText.Get("VideoHosting_0010"), systemText.Get("VideoHosting_0011"));
			item.SetActive_StateText(true);
			item.SetButtonEnable(false);
			item.SetToggleLocalPos(PUBLISHMODE_TOGGLE_POS);
			item.SetStateTextLocalPos(PUBLISHMODE_STATELABEL_POS);
			item.SetSpriteONName("btn_check_03_on",true,true);
			item.SetSpriteOFFName("btn_check_03_off", true, true);
			item.SetValue(VideoHostingUtil.GetPublishModeEnable(), true);
			item.AddChangeCallback(
				() =>
				{
					bool publishModeEnable = item.GetValue();
					VideoHostingUtil.SetPublishModeEnable(publishModeEnable);
					if (publishModeEnable)
					{
						VideoHostingUtil.SetRecordModeEnable(false);
						UpdateRecordingFaceCameraStatus();
					}

					_SetItemToggleLooks(ID.ENEMYNAME_DISPLAY, publishModeEnable);

					VideoHostingUtil.CheckAndCreateHUD(VideoHostingUtil.HUDScene.Home);
				});

			return (item);
		}

		protected void _SetItemToggleLooks(ID id,bool isNormal)
		{
			// Returns silently when the ID was never created or is not an ItemToggle. Otherwise
			// both the toggle and its label switch their look.
			ItemToggle item = FindItem(id) as ItemToggle;
			if (null == item)
			{
				return;
			}

			item.SetToggleLooks(isNormal);
			item.SetLabelLooks(isNormal);
		}
	}
}
