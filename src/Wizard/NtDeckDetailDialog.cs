/*
 * Runs a popup that shows one deck's name, leader skin, sleeve, cost curve, class level and win
 * records. From it the player can rename the deck, change its skin or sleeve, share it or issue a
 * deck code. Init fills every view from the DeckData it is given and wires the buttons. Each
 * change opens a sub dialog and sends a server task. On success the handler saves the last
 * selected deck, refreshes the deck list when one was given, and redraws the affected view. When a
 * ConventionDeckList is held, rename, skin and sleeve changes use the convention tasks instead of
 * the normal ones, and loaded textures are kept in path lists that Final and OnDestroy release.
 */
using Cute;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TextID.NgShare;
using Wizard.DeckCardEdit;
using Zenvalor;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// NT用デッキ詳細ポップアップ
	/// </summary>
	public class NtDeckDetailDialog : MonoBehaviour
	{
		[SerializeField] private UILabel _deckNameLabel;
		[SerializeField] private UIButton _deckNameEditButton;
		[SerializeField] private UIButton _deckCodeCreateButton;

		[SerializeField] private UITexture _skinTexture;

		[SerializeField] private ClassInfoParts _skinInfo;
		[SerializeField] private UIButton _skinChangeButton;

		[SerializeField] private UITexture[] _sleeveTextureList;
		[SerializeField] private UIButton _sleeveChangeButton;

		[SerializeField] private CostCurveUI _costCurve;

		[SerializeField] private Wizard.UI.Dialog.ImageSelection.ImageSelection _skinSelectionPrefab;
		[SerializeField] private FilteringSleeveSelection _sleeveSelectPrefab;
        [SerializeField] private NtSleeveSelection _sleeveSelectOriginal;
        [SerializeField] private NtSkinSelectList _skinSelectOriginal;
        /// <summary>
        /// Holds the skin list created each time the skin dialog opens; the success handlers push
        /// the new skin state into it only when it is not null.
        /// </summary>
        private NtSkinSelectList SkinSelectList;

        [SerializeField] private UIButton _deckShareButton;
        [SerializeField] private NtShareDeckUI m_ShareDeckUIPrefab;

        [SerializeField] private UISprite _skinRandomIcon;

		/// <summary>
		/// Panel depth shared by the name input and by the error and result dialogs that follow it.
		/// </summary>
		private const int DECKNAME_EDIT_DIALOG_DEPTH = 400;
		private const int DECKCODE_COPY_DIALOG_DEPTH = 400;
		private const int SKIN_SELECTION_DIALOG_DEPTH = 400;
		private const int SLEEVE_SELECTION_DIALOG_DEPTH = 400;
		private const int SKIN_RANDOM_SELECT_DIALOG_DEPTH = 600;
		/// <summary>
		/// Stands for the random skin choice. It is passed to the skin list as the selected key and
		/// compared with its CurSkinID, so a real skin id equal to it would be read as random.
		/// </summary>
		public static int NT_SKIN_SELECTED_RANDOM_KEY = -1;
		private const string SKIN_SELECTED_RANDOM_KEY = "skin_random";

		private DeckListUI _deckListUI;
		private DeckData _deck;
		private Wizard.UI.Dialog.ImageSelection.ImageSelection _skinSelection;

		/// <summary>
		/// Id and asset path of the skin texture now loaded. UpdateSkin compares against the id to
		/// skip reloading and releases the path before loading another; Final releases it too.
		/// </summary>
		private int _currentSkinId;
		private string _currentSkinPath;

		private ConventionDeckList _conventionDeckList;

		/// <summary>
		/// Thumbnail paths released and cleared in Final.
		/// </summary>
		private List<string> _loadSkinPathList = new List<string>();
		/// <summary>
		/// Sleeve texture paths loaded so far; LoadSleeveTexture skips these, and OnDestroy
		/// releases them all.
		/// </summary>
		private List<string> _loadedSleeveTexturePath = new List<string>();
		private List<ClassCharacterMasterData> _usableSkinList;

		[SerializeField] private UIButton m_helpButton;	///< FQAボタン
		[SerializeField] private UIButton m_statisticsButton;	///< 戦績確認ボタン
		[SerializeField] private UILabel[] m_statisticsLabels;	///< 戦績ラベル　[0]総合試合数[1]総合勝率[2]ランク戦試合数[3]ランク戦勝率
		[SerializeField] private UITexture m_rankIconTexture;	///< ランクアイコン画像
		[SerializeField] private UITexture m_charIconTexture;	///< キャラ画像
		[SerializeField] private UIProgressBar m_gaugeBar;	///< キャラレベルバー
		[SerializeField] private UILabel m_gaugeLabel;	///< キャラレベルラベル
		[SerializeField] private UILabel m_classLvLabel;	// キャラレベルラベル
		[SerializeField] private UIButton m_delectButton;	// 削除ボタン
		[SerializeField] private UIButton m_editButton;	// 編集ボタン
		[SerializeField] private UIButton m_viewerButton;	// デッキビューボタン
		[SerializeField] private UIButton m_allStatisticsButton;	// 全体戦績確認ボタン
		[SerializeField] private UILabel m_winRateLabel;	///< 勝率ラベル
		[SerializeField] private UIPanel m_deckInfoPanel;	///< デッキ情報パネル
		[SerializeField] private UIPanel m_statisticsPanel;	///< 戦績パネル

		/// <summary>
		/// Path of the class level icon loaded by UpdateCharLevel; released before each reload and
		/// in OnDestroy.
		/// </summary>
		private List<string> m_ntLoadedTexturePath = new List<string>();

		/// <summary>
		/// Skin ids whose base texture UpdateSkin places lower, at y -70 instead of -36.
		/// </summary>
		private List<int> m_tallSkinIds = new List<int>{105, 107};

        /// <summary>
        /// Must run before any button is pressed, as every handler reads _deck. A null deckListUI
        /// skips the list refresh after each change, and a null conventionDeckList selects the
        /// normal update tasks.
        /// </summary>
        public void Init(DeckListUI deckListUI, DeckData deck, ConventionDeckList conventionDeckList)
		{
			_deckListUI = deckListUI;
			_deck = deck;
			_conventionDeckList = conventionDeckList;

			UpdateDeckName();
			UpdateSkin();
			UpdateSleeveTexture();

			// The cost curve is set up with the card master id chosen by the deck's format
			// behaviour, then fed the deck's card ids.
			var costFormatBehavior = FormatBehaviorManager.Create(deck.Format, conventionDeckList);
			_costCurve.Initialize(costFormatBehavior.CardMasterId);
			_costCurve.Refresh(_deck.GetCardIdList().ToArray());

			// The deck code and share buttons are greyed while the deck is incomplete; the share
			// button is also hidden unless the friend card share flag is enabled.
			UIManager.SetObjectToGrey(_deckCodeCreateButton.gameObject, !_deck.GetDeckIsComplete(), true);
			UIManager.SetObjectToGrey(_deckShareButton.gameObject, !_deck.GetDeckIsComplete(), true);

			UIEventListener.Get(_deckNameEditButton.gameObject).onClick = OnClickDeckNameEditButton;
			UIEventListener.Get(_deckCodeCreateButton.gameObject).onClick = OnClickDeckCodeCreateButton;
			UIEventListener.Get(_deckShareButton.gameObject).onClick = OnClickDeckShareButton;

			UIEventListener.Get(_skinChangeButton.gameObject).onClick = OnClickSkinChangeButton;
			UIEventListener.Get(_sleeveChangeButton.gameObject).onClick = OnClickSleeveChangeButton;

			// Preloads only the deck's current sleeve; the full acquired set is loaded when the
			// sleeve button is pressed.
			var sleeveIds = new List<long>(){ Toolbox.ResourcesManager.GetExistingSleeveId(_deck.GetDeckSleeveID()) };
			LoadSleeveTexture(sleeveIds);

			UIEventListener.Get(m_helpButton.gameObject).onClick = OnClickHelpButton;
			UIEventListener.Get(m_statisticsButton.gameObject).onClick = OnClickStatisticsButton;
			UIEventListener.Get(m_allStatisticsButton.gameObject).onClick = OnClickAllStatisticsButton;

			UpdateCharLevel();
			UpdateStatistics();

			// The popup opens on the deck info panel; OnClickStatisticsButton swaps the two
			// panels.
			m_deckInfoPanel.gameObject.SetActive(true);
			m_statisticsPanel.gameObject.SetActive(false);

			_deckShareButton.SetActive(OpenFlagMgr.IsEnabled(OpenFlagType.FRIEND_MSG_CARD_SHARE_FLAG));
		}
		/// <summary>
		/// The detail of a deck of a gathering (its chat's deck list): the deck shown as by Init,
		/// without a deck list or convention; the decks of a gathering that takes only its entered
		/// decks cannot be edited. onDeckEdited runs when the edit button is pressed (the list is
		/// read again). The leader voices loaded here would go in loadedVoiceList for the owner to
		/// release; none are loaded by this dialog.
		/// </summary>
		public void InitializeForGathering(DeckData deck, bool isEntryDeckOnly, System.Action onDeckEdited, List<string> loadedVoiceList)
		{
			Init(null, deck, null);
			// Passing false as the default flag leaves isEntryDeckOnly as the only thing that
			// greys the edit and delete buttons.
			UpdateDialogButton(!isEntryDeckOnly, false, onDeckEdited, null, null);
		}

		/// <summary>
		/// Only swaps the held deck; no label or texture is redrawn here.
		/// </summary>
		public void SetDeck(DeckData deck)
		{
			_deck = deck;
		}

		/// <summary>
		/// Releases the current skin texture and the thumbnail list; sleeve textures and the level
		/// icon are released in OnDestroy instead.
		/// </summary>
		public void Final()
		{
			if (_currentSkinPath != null)
			{
				Toolbox.ResourcesManager.RemoveAsset(_currentSkinPath);
				_currentSkinPath = null;
			}

			Toolbox.ResourcesManager.RemoveAssetGroup(_loadSkinPathList);
			_loadSkinPathList.Clear();
		}


		public void OnClickDeckNameEditButton(GameObject g)
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			string oldDeckName = _deck.GetDeckName();
			var systemText = Data.SystemText;
			// The 24 passed here is also formatted into the fourth label's text below.
			var dialog = InputDialog.Create(30, 24, UIInput.KeyboardType.Default);
			dialog.SetTitleLabel(systemText.Get("Card_0011"));
			var labels = dialog.InputAreaObjs.labels;
			// Runs on the first button. A name rejected by ReviewNickname clears the input, shows
			// an error dialog and sends nothing. An unchanged name also sends nothing.
			dialog.onPushButton1 = delegate
			{
				var newDeckName = labels[0].text;

				if (!EnvSDK.instance.ReviewNickname(newDeckName, null, 8))
				{
					dialog.InputAreaObjs.labels[0].text = string.Empty;

					var errDialog = UIManager.GetInstance().CreateDialogClose(false);
					errDialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
					errDialog.SetTitleLabel(Data.SystemText.Get("Nt_ChangeName_001"));
					errDialog.SetText(Data.SystemText.Get("Nt_ChangeName_002"), false);
					errDialog.SetTextAlignment(NGUIText.Alignment.Center);
					errDialog.SetSize(DialogBase.Size.S);
					errDialog.SetPanelDepth(DECKNAME_EDIT_DIALOG_DEPTH);

					return;
				}

				if (oldDeckName != newDeckName)
				{
					// デッキ名更新
					if (_conventionDeckList != null)
					{
						// With a convention list the request uses the deck id from _deck and
						// returns at once. Otherwise it uses DeckCardEditUI.CurrentDeckId together
						// with the deck's format.
						DeckConventionNameUpdateTask conventionTask = new DeckConventionNameUpdateTask();
						conventionTask.SetParameter(_deck.GetDeckID(), newDeckName, _conventionDeckList);
						StartCoroutine(Toolbox.NetworkManager.Connect(conventionTask, OnSuccessDeckNameUpdate, null, null, true, false, true, true));
						return;
					}

					int DeckID = DeckCardEditUI.CurrentDeckId;
					DeckNameUpdateTask task = new DeckNameUpdateTask();
					task.SetParameter(DeckID, newDeckName, _deck.Format);
					StartCoroutine(Toolbox.NetworkManager.Connect(task, OnSuccessDeckNameUpdate, null, null, true, false, true, true));
				}
			};

			dialog.SetPanelDepth(DECKNAME_EDIT_DIALOG_DEPTH);
			// The labels are filled after the callback is set; the callback reads labels[0] only
			// when the button is pressed, so it sees the player's edit.
			labels[0].text = oldDeckName;
			labels[2].text = systemText.Get("Card_0012");
			labels[3].text = systemText.Get("Common_0401", 24.ToString());
		}

		/// <summary>
		/// Shows the result dialog, saves the last selected deck and redraws the name from _deck.
		/// With a deck list, the name is copied to DeckCardEditUI and redrawn again once the list's
		/// Setup finishes.
		/// </summary>
		private void OnSuccessDeckNameUpdate(NetworkTask.ResultCode code)
		{
			var systemText = Data.SystemText;
			var dialog = UIManager.GetInstance().CreateDialogClose();
			dialog.SetTitleLabel(systemText.Get("Dia_DeckEdit_003_Title"));
			dialog.SetText(systemText.Get("Card_0014"));

			dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
			dialog.SetPanelDepth(DECKNAME_EDIT_DIALOG_DEPTH);

			SaveLastEditDeck();
			if (_deckListUI != null)
			{
				_deckListUI.Setup(null, delegate
				{
					DeckCardEditUI.CurrentDeckName = _deck.GetDeckName();

					UpdateDeckName();
				});
			}
			DeckCardEditUI.CurrentDeckName = _deck.GetDeckName();
			UpdateDeckName();
		}

		public void UpdateDeckName()
		{
			_deckNameLabel.text = _deck.GetDeckName();
		}

		void OnClickDeckShareButton(GameObject g)
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            // The QR parameters carry the class id, the deck type and the card id array, in that
            // order.
            NgShareParams shareParams = new NgShareParams();
            shareParams.mQrType = Zenvalor.QRCodeMgr.QRType.DeckEdit;
            shareParams.isNeedToFriendBtn = true;
            int clan = _deck.GetDeckClassID();
            List<int> PlayerDataIds = _deck.GetCardIdList();
            shareParams.qrCodeUrlParams =new object[]
                { clan,
                  _deck.GetDeckType(),
                  PlayerDataIds.ToArray()
                  };
            shareParams.mWaterPrint = ShareConst.ShareWaterPrint.None;
            shareParams.ShareConfigId = NgShareConfigTextId.CardList;
            // Any channel other than the friend one renders a share image; the friend channel
            // opens a friend dialog with a text code instead.
            shareParams.mOnManualShareing = (ShareConst.ShareChannel channel) =>
            {
                if (channel != ShareConst.ShareChannel.NT_SHARE_TYPE_TOFRIEND)
                {

                    NtShareDeckUI m_ShareDeckUI = Instantiate<NtShareDeckUI>(m_ShareDeckUIPrefab);
                    m_ShareDeckUI.gameObject.SetActive(false);
                    // The share image uses the leader skin currently set for the class, not the
                    // deck's own skin setting.
                    int curUseSkinID = GameMgr.GetIns().GetDataMgr().GetCharaPrmByClassId(clan, true).skin_id;

                    m_ShareDeckUI.Init(_deck.GetDeckName(), clan, curUseSkinID, PlayerDataIds.ToArray(),
                        _deck.GetTotalMatchCount() > 0 ? _deck.GetTotalWin() * 100 / _deck.GetTotalMatchCount() : 0,
                            _deck.GetDeckType()
                        , 40, FormatBehaviorManager.Create(_deck.Format, _conventionDeckList).CardMasterId);
                    // The image is shared only after its resources finish loading; it then
                    // replaces the background object for the chosen channel.
                    m_ShareDeckUI.LoadResources(() => {
                        NgShareMgr.getInstance().ShareReplaceBgObj(channel, m_ShareDeckUI.gameObject, shareParams);
                    });
                }
                else
                {
                    int[] shareCardInfo = _deck.GetCardIdList().ToArray();
                    string shareCode = Zenvalor.NtDeckLongCode.ConvToLongCode(_deck.GetDeckClassID(), 1, shareCardInfo);
                    var handleFriendDialog = Instantiate(Cute.Toolbox.ResourcesManager.LoadObject<NtHandleFriendDialog>("UI/NtHandleFriendDialog"));
                    DialogBase friendHandleDialogBase = UIManager.GetInstance().CreateDialogClose();

                    friendHandleDialogBase.SetTitleLabel(Data.SystemText.Get("Nt_Friend_048"));
                    friendHandleDialogBase.SetObj(handleFriendDialog.gameObject);
                    friendHandleDialogBase.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
                    friendHandleDialogBase.SetButtonText(Data.SystemText.Get("Common_0008"));
                    friendHandleDialogBase.SetSize(DialogBase.Size.M);
                    friendHandleDialogBase.SetPanelDepth(1000);

                    handleFriendDialog.Init();
                    // The text sent is the numeric format, the long code and the deck name, joined
                    // with '#'.
                    handleFriendDialog.SetShareCardInfoString(((int)_deck.Format).ToString() + "#" + shareCode + "#" + _deck.GetDeckName());
                }
            };
            NgShareDialogMgr.getInstance().ShowShareDialog(shareParams);
        }
        

		/// <summary>
		/// Shows a loading spinner, closes the parent DialogBase, builds a QR image and then
		/// requests the code. The spinner stays up until LoadQRCodeTexture closes it.
		/// </summary>
		void OnClickDeckCodeCreateButton(GameObject g)
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);

			UIManager.GetInstance().createInSceneCenterLoading(false, false, true, null);
			// The card ids and class id are read into locals before the parent dialog is closed,
			// and the callbacks below use only these.
			int[] DeckIdArray = _deck.GetCardIdList().ToArray();
			int DeckClanID = _deck.GetDeckClassID();

			// Expects this component to sit directly under a GameObject that has a DialogBase.
			transform.parent.GetComponent<DialogBase>().Close();

            QRCodeMgr.GenerateFromDeckEdit(DeckClanID, 1, DeckIdArray, (result, filePath) =>
			{
				// A failed QR build stores an empty path, which LoadQRCodeTexture treats as having
				// no image.
				Data.GenerateDeckCode.deck_qr_path = result ? 
                    filePath : string.Empty;

				var task = new GenerateDeckCodeTask();
				task.SetParameter(DeckClanID, GenerateDeckCodeTask.SubmitDeckType.NORMAL, DeckIdArray, null);

				// Started on the UIManager rather than on this component, whose parent dialog was
				// just closed. Failures go to the shared BaseTask handlers.
				UIManager.GetInstance().StartCoroutine(Toolbox.NetworkManager.Connect(task, OnGenerateDeckCode, BaseTask.OnRequestFailed,
						BaseTask.OnFailedErrorCode, false, false));

			}, Zenvalor.QRCodeMgr.QRLogType.CreateDeck);
		}

		private void OnSuccessCreateDeckCode(NetworkTask.ResultCode code)
		{
			var deckCode = Data.GenerateDeckCode.deck_code;

			var systemText = Data.SystemText;
			var dialog = UIManager.GetInstance().CreateDialogClose(); ;
			dialog.SetPanelDepth(DECKCODE_COPY_DIALOG_DEPTH);
			dialog.SetTitleLabel(systemText.Get("Card_0120"));
			dialog.SetText(systemText.Get("Card_0128", deckCode));
			dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_GrayBtn);
			dialog.SetButtonText(systemText.Get("Card_0133"), systemText.Get("Common_0008"));
			dialog.onPushButton1 = delegate
			{
				NativePluginWrapper.SetStringToClipboard(deckCode);

				UIManager.GetInstance().CreateConfirmationDialog(systemText.Get("Card_0132", deckCode)).SetPanelDepth(DECKCODE_COPY_DIALOG_DEPTH);
			};
		}

		void OnClickSkinChangeButton(GameObject g)
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			OpenSkinSelectionDialog();
		}

		/// <summary>
		/// Creates a fresh NtSkinSelectList on each call and opens it with the deck's current key:
		/// NT_SKIN_SELECTED_RANDOM_KEY when the deck uses a random skin, else its raw skin id. The
		/// close callback sends at most one update task.
		/// </summary>
		private void OpenSkinSelectionDialog()
		{
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

            SkinSelectList = Instantiate<NtSkinSelectList>(_skinSelectOriginal);
            int selectedKey = _deck.IsSkinRandom ? NT_SKIN_SELECTED_RANDOM_KEY : _deck.GetRawSkinId();
            UIManager.GetInstance().CreateDeckSkinSelect(_deck, SkinSelectList, _deck.GetDeckClassID(), selectedKey, delegate
			{
				var intSelectedKey = SkinSelectList.CurSkinID;
				// Random choice: a request is sent only when the deck was not random before, or
				// when the chosen id list differs in content or order (SequenceEqual).
				if (intSelectedKey == NT_SKIN_SELECTED_RANDOM_KEY)
				{
					var oldSelectedSkinIdList = _deck.SelectRandomSkinIdList;
					var newSelectedSkinIdList = SkinSelectList.selectRandomSkinIdList;
					if (!_deck.IsSkinRandom || !oldSelectedSkinIdList.SequenceEqual(newSelectedSkinIdList))
					{
						var task = new DeckRandomLeaderSkinUpdateTask();
						task.SetParameter(_deck.Format, _deck.GetDeckID(), SkinSelectList.selectRandomSkinIdList.ToArray());
						StartCoroutine(Toolbox.NetworkManager.Connect(task, (resultcode) => {
							// The skin id read from the finished task becomes the deck's skin id
							// in OnSuccessChangeRandomSkin.
							OnSuccessChangeRandomSkin(task.SelectedSkinId, SkinSelectList.selectRandomSkinIdList);
						}, null, null, true, false, true, true));
						return;
					}
				}
				else
				{
					// A fixed skin is sent only when it differs from the current key. For example,
					// a random deck whose raw id is 105 compares -1 with 105 when 105 is picked,
					// so the request is still sent and the random flag is cleared.
					if ((_deck.IsSkinRandom ? NT_SKIN_SELECTED_RANDOM_KEY : _deck.GetRawSkinId()) != intSelectedKey)
					{
						if (_conventionDeckList != null)
						{
							DeckConventionLeaderSkinUpdateTask conventionTask = new DeckConventionLeaderSkinUpdateTask();
							conventionTask.SetParameter(_deck.GetDeckID(), intSelectedKey, _conventionDeckList);
							StartCoroutine(Toolbox.NetworkManager.Connect(conventionTask, resultcode =>
							{
								OnSuccessChangeSkin(resultcode, intSelectedKey);
							}, null, null, true, false, true, true));
							return;
						}

						DeckLeaderSkinUpdateTask task = new DeckLeaderSkinUpdateTask();
						task.SetParameter(_deck.GetDeckID(), intSelectedKey, _deck.Format);
						StartCoroutine(Toolbox.NetworkManager.Connect(task, resultcode =>
						{
							OnSuccessChangeSkin(resultcode, intSelectedKey);
						}, null, null, true, false, true, true));
					}
				}
			});
        }

        private void CreateSkinSelectionMain()
		{
            var resMgr = Toolbox.ResourcesManager;
			var skinPathType = ResourcesManager.AssetLoadPathType.ClassCharaSkinThumbnail;
			var systemText = Data.SystemText;

			_skinSelection = NGUITools.AddChild(gameObject, _skinSelectionPrefab.gameObject).GetComponent<Wizard.UI.Dialog.ImageSelection.ImageSelection>();
			_skinSelection.gameObject.SetActive(false);
			_skinSelection.Create(SKIN_SELECTION_DIALOG_DEPTH);

			// 使用しない項目の追加
			_skinSelection.AddItem(
				0.ToString(),
				null,
				true,
				null,
				null,
				null,
				true,
				string.Empty,
				new string[]{systemText.Get("Profile_0017"), systemText.Get("Card_0182")},
				null,
				null);

			// ランダムスキン
			_skinSelection.AddItem(
				SKIN_SELECTED_RANDOM_KEY,
				null,
				true,
				null,
				null,
				null,
				true,
				string.Empty,
				new string[]{systemText.Get("Card_0256"), systemText.Get("Card_0257")},
				null,
				() =>
				{
				});

			// 使用スキンの追加
			var classId = _deck.GetDeckClassID();
			_usableSkinList = Data.Master.ClassCharacterList.Where(x => x.is_usable && x.IsAcquired && (x.class_id == classId || x.all)).ToList();
            for (int i = 0; i < _usableSkinList.Count; ++i)
			{
				var charaPrm = _usableSkinList[i];
				var key = charaPrm.skin_id.ToString();

				_skinSelection.AddItem(
					key,
					null,
					true,
					() =>
					{
						return charaPrm.IsNew;
					},
					null,
					resMgr.GetAssetTypePath(key, skinPathType, true),
					false,
                    charaPrm.chara_name,
					null,
					() =>
					{
						charaPrm.UnsetNew();
                    },
                    null);
				_loadSkinPathList.Add(resMgr.GetAssetTypePath(key, skinPathType, false));
			}
		}

        /// <summary>
        /// Clears the random flag locally, redraws the skin at once and raises SkinChangeUpdate.
        /// With a deck list it repeats this after the list's Setup, that time reading the id from
        /// the refreshed deck.
        /// </summary>
        private void OnSuccessChangeSkin(NetworkTask.ResultCode code, int curUseSkinID)
		{
			SaveLastEditDeck();
			_deck.IsSkinRandom = false;

			if (_deckListUI != null)
			{
				_deckListUI.Setup(null, delegate
				{
					UpdateSkin();
					if (SkinSelectList != null) { SkinSelectList.CurUseSkinID = _deck.GetRawSkinId(); }
                    EventDispatcher.TriggerEvent(EventName.SkinChangeUpdate);
				});
			}

            UpdateSkin();
            if (SkinSelectList != null) { SkinSelectList.CurUseSkinID = curUseSkinID; }
            EventDispatcher.TriggerEvent(EventName.SkinChangeUpdate);
		}

		/// <summary>
		/// Stores the chosen skin, the random flag and the chosen list on the deck before
		/// redrawing, so UpdateSkin shows the random icon.
		/// </summary>
		private void OnSuccessChangeRandomSkin(int skinId, List<int> skinRandomIdList)
		{
			_deck.SetSkinId(skinId);
			_deck.IsSkinRandom = true;
			_deck.SelectRandomSkinIdList = skinRandomIdList;
			 if(SkinSelectList != null){
                SkinSelectList.setDeckData(_deck);
            }


			SaveLastEditDeck();
			if (_deckListUI != null)
			{
				_deckListUI.Setup(null, delegate
				{
					UpdateSkin();
                    if (SkinSelectList != null) { SkinSelectList.CurUseSkinID = NT_SKIN_SELECTED_RANDOM_KEY; }
                    if (SkinSelectList != null) { SkinSelectList.setDeckData(_deck); }
                    EventDispatcher.TriggerEvent(EventName.SkinChangeUpdate);
				});
			}

			UpdateSkin();
            if (SkinSelectList != null) { SkinSelectList.CurUseSkinID = NT_SKIN_SELECTED_RANDOM_KEY; }
            
            EventDispatcher.TriggerEvent(EventName.SkinChangeUpdate);

        }

        /// <summary>
        /// The random icon and the class id of an all-class skin are applied on every call, even
        /// when the skin id is unchanged and the method returns early.
        /// </summary>
        private void UpdateSkin()
		{
			var prevSkinId = _currentSkinId;
			var newSkinId = _deck.GetSkinId(false);
			_skinRandomIcon.gameObject.SetActive(_deck.IsSkinRandom);
            var charaPrm = GameMgr.GetIns().GetDataMgr().GetCharaPrmBySkinId(newSkinId);
			if (charaPrm.all)
			{
				charaPrm.class_id = _deck.GetDeckClassID();
			}

			if (newSkinId == prevSkinId)
			{
				return;
			}

			// The previous texture is released before the new path is set. The shown texture is
			// cleared and a spinner stays up until the async load finishes.
			var resMgr = Toolbox.ResourcesManager;
			if (_currentSkinPath != null)
			{
				resMgr.RemoveAsset(_currentSkinPath);
			}
			var skinLoadType = ResourcesManager.AssetLoadPathType.ClassCharaBase;
			_currentSkinId = newSkinId;
			_currentSkinPath = resMgr.GetAssetTypePath(newSkinId.ToString(), skinLoadType, false);

			// ボスキャラ情報
			_skinInfo.InitBySkinId(newSkinId, _deck.GetDeckClassID());

			var uiMgr = UIManager.GetInstance();
			uiMgr.createInSceneCenterLoading(false, false, true, null);
			_skinTexture.mainTexture = null;
			StartCoroutine(resMgr.LoadAssetGroupAsync(new List<string>{_currentSkinPath}, () =>
		    {
				uiMgr.closeInSceneCenterLoading(true,false);

				// IndexOf returns -1 for skins not in the list, so skin 105 goes to y -70 and any
				// unlisted skin to -36.
				var isTall = m_tallSkinIds.IndexOf(newSkinId) != -1;
				_skinTexture.transform.localPosition = isTall? new Vector3(-31f, -70,0f) :new Vector3(-31f, -36,0f);

				_skinTexture.mainTexture = resMgr.LoadObject(resMgr.GetAssetTypePath(newSkinId.ToString(), skinLoadType, true), true, false) as Texture;
			}, true));
		}

		/// <summary>
		/// Requests the sleeve list first, then loads textures for every acquired sleeve. After 0.5
		/// seconds it opens the selection by method name through Invoke; the spinner shown here is
		/// closed in CreateSleeveSelectionDialog.
		/// </summary>
		void OnClickSleeveChangeButton(GameObject g)
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

			UIManager.GetInstance().createInSceneCenterLoading(false, false, true, null);

			var task = new NtGlowSleeveListTask();
            StartCoroutine(Toolbox.NetworkManager.Connect(task, (Cute.NetworkTask.ResultCode r) =>
            {
                LoadSleeveTexture(Data.Master.SleeveMgr.GetAcquiredList().ConvertAll<long>((Sleeve data) => { return data.sleeve_id; }), () => {
                    Invoke("CreateSleeveSelectionDialog", 0.5f);
                });
            }, null, null, true, false, true, true));

		}

		/// <summary>
		/// Collects each sleeve path not yet loaded, plus the extra paths of premium sleeves, loads
		/// them as one group and records them for OnDestroy. For example, with ids 10 and 20 where
		/// 10 is already loaded, only 20's path is queued; when nothing is queued, onFinish runs at
		/// once without a coroutine.
		/// </summary>
		private void LoadSleeveTexture(List<long> sleeveIDs, System.Action onFinish = null)
		{
			List<string> loadPathList = new List<string>();
            for(int i = 0; i< sleeveIDs.Count;i++){
                var assetPath = Toolbox.ResourcesManager.GetAssetTypePath(sleeveIDs[i].ToString(),
                     ResourcesManager.AssetLoadPathType.SleeveTexture,
                     false);
				if (!_loadedSleeveTexturePath.Contains(assetPath))
				{
					loadPathList.Add(assetPath);
				}

				Sleeve sleeve = Data.Master.SleeveMgr.Get(sleeveIDs[i]);
				if (sleeve.IsPremiumSleeve)
                {
					ToolboxGame.UIManager.getUIBase_CardManager().AddPremireSleevePath(ref loadPathList, sleeve);
				}
			}
			
			if (loadPathList.Count <= 0)	{
				onFinish.Call();
				return;
            }
            StartCoroutine(Toolbox.ResourcesManager.LoadAssetGroupAsync(loadPathList, () =>
            {
                _loadedSleeveTexturePath.AddRange(loadPathList);
                onFinish.Call();
            }, true));
		}

		/// <summary>
		/// oldSleeveId is captured by the callback and set to the new id before the request, so
		/// confirming the same sleeve again sends nothing.
		/// </summary>
		private void CreateSleeveSelectionDialog()
		{
            UIManager.GetInstance().closeInSceneCenterLoading(true, true);
			long oldSleeveId = Toolbox.ResourcesManager.GetExistingSleeveId(_deck.GetDeckSleeveID());

			var dialog = UIManager.GetInstance().CreateDialogClose(false);
			dialog.SetSize(DialogBase.Size.L);
			dialog.SetTitleLabel(string.Empty);
			dialog.SetButtonLayout(DialogBase.ButtonLayout.NONE);
			var sleeveSelect = Instantiate<NtSleeveSelection>(_sleeveSelectOriginal);
			dialog.SetObj(sleeveSelect.gameObject);

			NGUITools.SetLayer(sleeveSelect.gameObject, dialog.gameObject.layer);
			sleeveSelect.Init(oldSleeveId, () =>
			{
				long newSleeveId = sleeveSelect.nowSelectSleeveId;
				if (oldSleeveId != newSleeveId)
				{
					int deckId = _deck.GetDeckID();
					if (_conventionDeckList != null)
					{
						oldSleeveId = newSleeveId;

						DeckConventionUpdateSleeveTask conventionTask = new DeckConventionUpdateSleeveTask();
						conventionTask.SetParameter(deckId, newSleeveId, _conventionDeckList);
						StartCoroutine(Toolbox.NetworkManager.Connect(conventionTask, OnSuccessChangeSleeve, null, null, true, false, true, true));
					}
					else
					{
						oldSleeveId = newSleeveId;

						DeckUpdateSleeveTask task = new DeckUpdateSleeveTask();
						task.SetParameter(deckId, newSleeveId, _deck.Format);
						StartCoroutine(Toolbox.NetworkManager.Connect(task, OnSuccessChangeSleeve, null, null, true, false, true, true));
					}
				}
			});

			dialog.SetPanelDepth(SLEEVE_SELECTION_DIALOG_DEPTH);
			sleeveSelect.ResortDepth(dialog);
			NGUITools.SetLayer(sleeveSelect.gameObject, dialog.gameObject.layer);
		}

		/// <summary>
		/// Marks cards for reload, saves the last selected deck and redraws the sleeve; with a deck
		/// list it redraws again once the list's Setup finishes.
		/// </summary>
		private void OnSuccessChangeSleeve(NetworkTask.ResultCode code)
		{
			MyPageMenu.SetEnableReloadCard();

			SaveLastEditDeck();

			if (_deckListUI != null)
			{
				_deckListUI.Setup(null, delegate
				{
					UpdateSleeveTexture();
				});
			}

			UpdateSleeveTexture();
		}

		/// <summary>
		/// Every sleeve slot shows the same sleeve: the deck's sleeve id mapped through
		/// GetExistingSleeveId.
		/// </summary>
		private void UpdateSleeveTexture()
		{
			var sleeve = Data.Master.SleeveMgr.Get(Toolbox.ResourcesManager.GetExistingSleeveId(_deck.GetDeckSleeveID()));
			for (int i = 0; i < _sleeveTextureList.Length; i++)
			{
				ToolboxGame.UIManager.getUIBase_CardManager().SetSleeveTexture(_sleeveTextureList[i], sleeve.sleeve_id);
			}
		}

		/// <summary>
		/// Saves by DeckCardEditUI.CurrentDeckId and Data.CurrentFormat, not by the held deck.
		/// </summary>
		private void SaveLastEditDeck()
		{
			deckSelectEnd.SaveLastSelectDeck(Wizard.DeckCardEdit.DeckCardEditUI.CurrentDeckId, false, false, Data.CurrentFormat, false);
		}

		/// <summary>
		/// Releases the loaded sleeve textures and the class level icon; the skin textures are left
		/// to Final.
		/// </summary>
		void OnDestroy()
		{
			Toolbox.ResourcesManager.RemoveAssetGroup(_loadedSleeveTexturePath);
			Toolbox.ResourcesManager.RemoveAssetGroup(m_ntLoadedTexturePath);
		}

		/// <summary>
		/// Each label shows wins/matches and an integer percent: 3 wins in 4 matches gives "3/4"
		/// and 75%. Zero matches shows the Nt_DeckEdit_021 text in both, and the win rate label
		/// copies the overall percent.
		/// </summary>
		private void UpdateStatistics()
		{
			m_statisticsPanel.gameObject.SetActive(false);

			var text = Data.SystemText;
			// 戦績ラベル
			m_statisticsLabels[0].text = (_deck.GetTotalMatchCount() > 0)? (_deck.GetTotalWin() + "/" + _deck.GetTotalMatchCount()): text.Get("Nt_DeckEdit_021");
			m_statisticsLabels[1].text = (_deck.GetTotalMatchCount() > 0)? (_deck.GetTotalWin() * 100 / _deck.GetTotalMatchCount() + "%"): text.Get("Nt_DeckEdit_021");
			m_statisticsLabels[2].text = (_deck.GetRankMatchCount() > 0)? (_deck.GetRankWin() + "/" + _deck.GetRankMatchCount()): text.Get("Nt_DeckEdit_021");
			m_statisticsLabels[3].text = (_deck.GetRankMatchCount() > 0)? (_deck.GetRankWin() * 100 / _deck.GetRankMatchCount() + "%"): text.Get("Nt_DeckEdit_021");
			m_winRateLabel.text = m_statisticsLabels[1].text;

			// ランクアイコン表示
			PlayerStaticData.AttachUserRankTexture(m_rankIconTexture, PlayerStaticData.RankTexSize.S);
            // The overall record button is hidden here, even though Init gives it a handler.
            m_allStatisticsButton.SetActive(false);
        }

        /// <summary>
        /// Fills the level label, the experience label and the gauge, then reloads the class level
        /// icon. The class id is written with two digits, so 3 becomes "03".
        /// </summary>
        private void UpdateCharLevel()
		{
			var charaExps = CharacterExps.GetClassCharacterExps(_deck.GetDeckClassID());
			m_gaugeLabel.text = charaExps.ExpRequiredInLvUp.ToString();
			m_gaugeBar.value = charaExps.ExpRatioInCurrentLv;
			m_classLvLabel.text = charaExps.ClassLv.ToString();

			var resMgr = Toolbox.ResourcesManager;
			// The previous icon path is released before the list is replaced, so only one icon
			// stays loaded.
			resMgr.RemoveAssetGroup(m_ntLoadedTexturePath);
			m_ntLoadedTexturePath.Clear();
			m_ntLoadedTexturePath = new List<string>{
				resMgr.GetAssetTypePath(_deck.GetDeckClassID().ToString("00"), ResourcesManager.AssetLoadPathType.ClassCharaIconLevel, false),
			};

			StartCoroutine(resMgr.LoadAssetGroupAsync(m_ntLoadedTexturePath, () =>
			{
				m_charIconTexture.mainTexture = resMgr.LoadObject<Texture>(resMgr.GetAssetTypePath(_deck.GetDeckClassID().ToString("00"), ResourcesManager.AssetLoadPathType.ClassCharaIconLevel, true), true, false);
			}, true));
		}

		/// <summary>
		/// Edit and delete are greyed when the deck is not editable or is a default deck. Their
		/// handlers are set whenever the deck is editable, and the viewer handler is always set.
		/// </summary>
		public void UpdateDialogButton(bool isEditableDeck, bool isDefaultDeck, System.Action editAction, System.Action delectAction,  System.Action viewerAction)
		{
			UIManager.SetObjectToGrey(m_editButton.gameObject, !isEditableDeck || isDefaultDeck, true);
			UIManager.SetObjectToGrey(m_delectButton.gameObject,  !isEditableDeck || isDefaultDeck, true);

			if (isEditableDeck)
			{
				UIEventListener.Get(m_editButton.gameObject).onClick = g =>
				{
					editAction.Call();
				};

				UIEventListener.Get(m_delectButton.gameObject).onClick = g =>
				{
					delectAction.Call();
				};
			}

			UIEventListener.Get(m_viewerButton.gameObject).onClick = g =>
			{
				viewerAction.Call();
			};
		}

		void OnClickHelpButton(GameObject g)
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			var url = (Data.SystemText.Get("Nt_Url_001"));
			UIManager.GetInstance().WebViewHelper.OpenWebViewZenvalor(url, "", null, null, 0, null);
		}

		/// <summary>
		/// isActiveAndEnabled is false while the record panel is hidden, so a press opens it and
		/// hides the info panel; the next press reverses this.
		/// </summary>
		void OnClickStatisticsButton(GameObject g)
		{
			var isStat = !m_statisticsPanel.isActiveAndEnabled;
			GameMgr.GetIns().GetSoundMgr().PlaySe(isStat ? Se.TYPE.SYS_DECK_LISTPANEL_OPEN : Se.TYPE.SYS_DECK_LISTPANEL_DOWN);
			m_deckInfoPanel.gameObject.SetActive(!isStat);
			m_statisticsPanel.gameObject.SetActive(isStat);
		}


		void OnClickAllStatisticsButton(GameObject g)
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
			var url = (Data.SystemText.Get("Nt_Url_012"));
			UIManager.GetInstance().WebViewHelper.OpenWebViewZenvalor(url, null, null, null, 0, null);
		}

		// デッキコード発行ボタン用コールバック
		private void OnGenerateDeckCode(NetworkTask.ResultCode error)
		{
			// QRコードテクスチャ読み込み
			UIManager.GetInstance().StartCoroutine(LoadQRCodeTexture());
		}

		// QRコードテクスチャ読み込み処理
		private IEnumerator LoadQRCodeTexture()
		{
			// qr_code stays null when no QR path was stored or the file read fails; the code
			// dialog is then created without an image.
			Texture2D qr_code = null;
			var deckQRCodePath = Data.GenerateDeckCode.deck_qr_path;
			if (!string.IsNullOrEmpty(deckQRCodePath))
			{
                var path = "file:///" + deckQRCodePath;
                using (WWW www = new WWW(path))
				{
					yield return www;
					if ((www != null) && string.IsNullOrEmpty(www.error))
					{
						qr_code = www.texture;
					}
				}
			}
			// Closes the spinner opened by OnClickDeckCodeCreateButton, whatever the result of the
			// read.
			UIManager.GetInstance().closeInSceneCenterLoading(true, false);

			var deckCode = Data.GenerateDeckCode.deck_code;
			UIManager.GetInstance().CreateDeckQRCodeDialog(deckCode, qr_code);
		}
	}
}
