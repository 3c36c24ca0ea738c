using System.Collections.Generic;
using System.Linq;
using Cute;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// シールド戦のロビー: the run's state read from the server (its class, cards, deck, wins and
	/// losses), the class choice that opens the run's packs, the deck edit, the battle, the
	/// retirement, and the end of the run with one card chosen of those offered and its rewards.
	/// </summary>
	public class SealedUI : ArenaUIBase
	{
		public enum STEP
		{
			INIT = 0,
			INIT_WAIT,
			CLASS_SELECT,		// クラス選択
			DECK_EDIT,			// デッキ未完成
			BATTLE,				// バトル準備OK
			RESULT,				// リザルト
		}

		/// <summary>The battles of a run.</summary>
		public const int BATTLE_NUM_MAX = 5;

		private static SealedUI main;

		[HideInInspector]
		public STEP Step = STEP.INIT;

		#region UIパーツ
		[SerializeField]
		private UITexture _classCharacterTexture;
		[SerializeField]
		private UILabel _classNameLabel;
		[SerializeField]
		private UILabel _cardNumLabel;
		[SerializeField]
		private UILabel _winLabel;
		[SerializeField]
		private UILabel _loseLabel;

		/// <summary>The class choice: one row a class (its name, its leader and its button), by class id from the first.</summary>
		[SerializeField]
		private GameObject _classSelectRoot;
		[SerializeField]
		private NguiObjs[] _classObjs;

		[SerializeField]
		private GameObject _runRoot;
		[SerializeField]
		private UIButton _deckEditButton;
		[SerializeField]
		private UIButton _battleButton;
		[SerializeField]
		private UIButton _retireButton;

		/// <summary>The cards the end of the run offers, one to choose (its name and its button).</summary>
		[SerializeField]
		private GameObject _rewardCardRoot;
		[SerializeField]
		private NguiObjs[] _rewardCardObjs;
		#endregion

		private TopBar _topBar;
		private readonly List<string> _assetPathList = new List<string>();
		/// <summary>The rewards of the run's end, the chosen card's added once it is given.</summary>
		private readonly List<ReceivedReward> _rewardList = new List<ReceivedReward>();

		private SealedData SealedData { get { return Data.ArenaData.SealedData; } }

		public static SealedUI GetInstance()
		{
			return main;
		}

		#region UIBase

		public override void onFirstStart()
		{
			IsShowFooterMenu = false;
			UIManager.GetInstance().ShowFooterMenu(false);
			main = this;

			// The back button returns to the arena's new mode menu on my page.
			var changeViewParam = new UIManager.ChangeViewSceneParam();
			changeViewParam.MyPageMenuIndex = (int)UIManager.ViewScene.MyPage;
			changeViewParam.IsCutCardMotion = true;
			changeViewParam.OnFinishChangeView = () => { MyPageMenu.Instance.GoToArenaNewModeMenu(); };
			_topBar = UIManager.GetInstance().CreateTopBar(gameObject, Data.SystemText.Get("BattleName_Sealed"), UIManager.ViewScene.MyPage, false, changeViewParam);

			DataMgr dataMgr = GameMgr.GetIns().GetDataMgr();
			for (int i = 0; i < _classObjs.Length; i++)
			{
				int classId = (int)CardBasePrm.ClanType.MIN + i;
				_classObjs[i].labels[0].text = dataMgr.GetClanNameByKey(classId);
				EventDelegate.Set(_classObjs[i].buttons[0].onClick, () => OnClickClass(classId));
			}
			for (int i = 0; i < _rewardCardObjs.Length; i++)
			{
				int index = i;
				EventDelegate.Set(_rewardCardObjs[i].buttons[0].onClick, () => OnClickRewardCard(index));
			}
			EventDelegate.Set(_deckEditButton.onClick, OnClickDeckEditButton);
			EventDelegate.Set(_battleButton.onClick, OnClickBattleButton);
			EventDelegate.Set(_retireButton.onClick, OnClickRetireButton);
			base.onFirstStart();
		}

		protected override void onOpen()
		{
			Step = STEP.INIT;
			_classSelectRoot.SetActive(false);
			_runRoot.SetActive(false);
			_rewardCardRoot.SetActive(false);
			_battleButton.isEnabled = true;
			_rewardList.Clear();
			base.onOpen();
		}

		protected override void onClose()
		{
			Toolbox.ResourcesManager.RemoveAssetGroup(_assetPathList);
			_assetPathList.Clear();
			base.onClose();
		}

		public override void onMove()
		{
			base.onMove();
			if (Step == STEP.INIT)
			{
				Step = STEP.INIT_WAIT;
				StartCoroutine(Toolbox.NetworkManager.Connect(new SealedTopTask(), result => OnTopLoaded()));
			}
		}

		#endregion

		/// <summary>The run as the server keeps it decides what the lobby offers.</summary>
		private void OnTopLoaded()
		{
			SealedData sealedData = SealedData;
			if (!sealedData.IsJoin)
			{
				// 参加していなければマイページへ
				UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage);
				return;
			}
			if (sealedData.IsRetired == true || sealedData.WinCount + sealedData.LoseCount >= BATTLE_NUM_MAX)
			{
				// The run is over: its result is fetched, with the cards it offers.
				Step = STEP.RESULT;
				UIManager.GetInstance().OnReadyViewScene(true);
				StartCoroutine(Toolbox.NetworkManager.Connect(new SealedFinishTask(), result => OnRunEnd()));
				return;
			}
			if (sealedData.SelectedClassId == 0)
			{
				Step = STEP.CLASS_SELECT;
				LoadClassSelect();
				return;
			}
			Step = sealedData.IsDeckCompleted ? STEP.BATTLE : STEP.DECK_EDIT;
			ShowRun();
		}

		#region クラス選択

		/// <summary>The leaders of the classes are loaded before the choice shows.</summary>
		private void LoadClassSelect()
		{
			var request = new SealedClassSelectLoadRequest();
			DataMgr dataMgr = GameMgr.GetIns().GetDataMgr();
			for (int i = 0; i < _classObjs.Length; i++)
			{
				int skinId = dataMgr.GetCharaPrmByClassId((int)CardBasePrm.ClanType.MIN + i, true).skin_id;
				request.LoadAssetList.Add(Toolbox.ResourcesManager.GetAssetTypePath(skinId.ToString("00"), ResourcesManager.AssetLoadPathType.ClassCharaBase, false));
			}
			request.LoadEndCallback = () =>
			{
				for (int i = 0; i < _classObjs.Length; i++)
				{
					int skinId = dataMgr.GetCharaPrmByClassId((int)CardBasePrm.ClanType.MIN + i, true).skin_id;
					_classObjs[i].textures[0].mainTexture = Toolbox.ResourcesManager.LoadObject(Toolbox.ResourcesManager.GetAssetTypePath(skinId.ToString("00"), ResourcesManager.AssetLoadPathType.ClassCharaBase, true), true, false) as Texture;
				}
				_classSelectRoot.SetActive(true);
				UIManager.GetInstance().OnReadyViewScene(true);
			};
			_assetPathList.AddRange(request.LoadAssetList);
			StartCoroutine(Toolbox.ResourcesManager.LoadAssetGroupAsync(request.LoadAssetList, request.LoadEndCallback, true));
		}

		private void OnClickClass(int classId)
		{
			if (Step != STEP.CLASS_SELECT)
			{
				return;
			}
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			// the class is confirmed before the run's packs are opened for it
			DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
			dialog.SetTitleLabel(GameMgr.GetIns().GetDataMgr().GetClanNameByKey(classId));
			dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
			dialog.ClickSe_Btn1 = Se.TYPE.SYS_BTN_DECIDE_TRANS;
			dialog.onPushButton1 = () => SelectClass(classId);
		}

		/// <summary>The class chosen opens the run's packs, which the pack opening shows.</summary>
		private void SelectClass(int classId)
		{
			StartCoroutine(Toolbox.NetworkManager.Connect(new SealedSelectClassTask(classId), result =>
			{
				UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.SealedCardPackOpen);
			}));
		}

		#endregion

		#region 対戦準備

		/// <summary>The class, the cards, the deck and the battles played; the battle waits for a whole deck.</summary>
		private void ShowRun()
		{
			SealedData sealedData = SealedData;
			int classId = sealedData.SelectedClassId;
			DataMgr dataMgr = GameMgr.GetIns().GetDataMgr();
			_classNameLabel.text = dataMgr.GetClanNameByKey(classId);
			_cardNumLabel.text = string.Format("{0}/{1}", sealedData.DeckData.GetCardIdList().Count, sealedData.DeckCardNumMax ?? 0);
			_winLabel.text = sealedData.WinCount.ToString();
			_loseLabel.text = sealedData.LoseCount.ToString();
			_battleButton.isEnabled = sealedData.IsDeckCompleted;
			_runRoot.SetActive(true);

			int skinId = dataMgr.GetCharaPrmByClassId(classId, true).skin_id;
			List<string> loadList = new List<string> { Toolbox.ResourcesManager.GetAssetTypePath(skinId.ToString("00"), ResourcesManager.AssetLoadPathType.ClassCharaBase, false) };
			_assetPathList.AddRange(loadList);
			StartCoroutine(Toolbox.ResourcesManager.LoadAssetGroupAsync(loadList, () =>
			{
				_classCharacterTexture.mainTexture = Toolbox.ResourcesManager.LoadObject(Toolbox.ResourcesManager.GetAssetTypePath(skinId.ToString("00"), ResourcesManager.AssetLoadPathType.ClassCharaBase, true), true, false) as Texture;
				UIManager.GetInstance().OnReadyViewScene(true);
			}, true));
		}

		/// <summary>The run's cards are read afresh before the deck edit.</summary>
		private void OnClickDeckEditButton()
		{
			if (Step != STEP.DECK_EDIT && Step != STEP.BATTLE)
			{
				return;
			}
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE_TRANS);
			StartCoroutine(Toolbox.NetworkManager.Connect(new SealedGetCardInfoTask(), result =>
			{
				UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.SealedDeckEdit);
			}));
		}

		/// <summary>The run's deck goes to the matching of sealed battles.</summary>
		private void OnClickBattleButton()
		{
			if (Step != STEP.BATTLE || !SealedData.IsDeckCompleted)
			{
				return;
			}
			_battleButton.isEnabled = false;
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE_TRANS);

			SealedData sealedData = SealedData;
			DataMgr dataMgr = GameMgr.GetIns().GetDataMgr();
			PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.LAST_BATTLE_DECK_CLASSID, sealedData.SelectedClassId);
			dataMgr.m_BattleType = DataMgr.BattleType.Sealed;
			dataMgr.SetSelectDeckId(sealedData.DeckData.GetDeckID());
			dataMgr.SetSelectDefDeck(false);
			dataMgr.SetPlayerCharaIdByClassId(sealedData.SelectedClassId, true);
			// The battle plays the cards themselves, not their sealed ids.
			dataMgr.SetCurrentDeckData(sealedData.DeckData.GetCardIdList().Select(id => sealedData.GetSealedCardInfo(id).OriginalCardId).ToArray());
			LocalLog.AccumulateTraceLog("SealedForRankMatch");
			UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.RankMatch);
		}

		private void OnClickRetireButton()
		{
			if (Step != STEP.DECK_EDIT && Step != STEP.BATTLE)
			{
				return;
			}
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			SystemText systemText = Data.SystemText;
			DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
			dialog.SetTitleLabel(systemText.Get("Common_0051"));
			dialog.SetText(systemText.Get("Arena_0026"));
			dialog.SetButtonLayout(DialogBase.ButtonLayout.RedBtn_CancelBtn);
			dialog.SetButtonText(systemText.Get("Dia_Arena_006_Button"));
			dialog.SetPanelDepth(2000);
			dialog.onPushButton1 = () =>
			{
				Step = STEP.RESULT;
				StartCoroutine(Toolbox.NetworkManager.Connect(new SealedRetireTask(), result => OnRunEnd()));
			};
		}

		#endregion

		#region リザルト

		/// <summary>The run's rewards are kept; a card of those offered is chosen before they show.</summary>
		private void OnRunEnd()
		{
			_runRoot.SetActive(false);
			GameMgr.GetIns().GetInputMgr().isBackKeyEnable = false;
			_rewardList.AddRange(SealedData.RewardList);
			List<int> candidates = SealedData.RewardCardCandidates;
			if (candidates.Count == 0)
			{
				ShowReceivedDialog();
				return;
			}
			CardMaster master = CardMaster.GetInstance();
			for (int i = 0; i < _rewardCardObjs.Length; i++)
			{
				bool isOffered = i < candidates.Count;
				_rewardCardObjs[i].gameObject.SetActive(isOffered);
				if (isOffered)
				{
					CardParameter card = master.GetCardParameterFromId(candidates[i]);
					_rewardCardObjs[i].labels[0].text = card != null ? card.CardName : candidates[i].ToString();
				}
			}
			_rewardCardRoot.SetActive(true);
		}

		private void OnClickRewardCard(int index)
		{
			if (!_rewardCardRoot.activeSelf || index >= SealedData.RewardCardCandidates.Count)
			{
				return;
			}
			_rewardCardRoot.SetActive(false);
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			StartCoroutine(Toolbox.NetworkManager.Connect(new SealedSelectPhantomCardTask(SealedData.RewardCardCandidates[index]), result =>
			{
				_rewardList.AddRange(SealedData.RewardList);
				ShowReceivedDialog();
			}));
		}

		/// <summary>The rewards of the run; closing them ends the run and goes back to my page.</summary>
		private void ShowReceivedDialog()
		{
			DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
			dialog.SetSize(DialogBase.Size.M);
			dialog.SetTitleLabel(Data.SystemText.Get("Mail_0021"));
			dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
			dialog.SetPanelDepth(4000);
			RewardBase rewardDialog = NGUITools.AddChild(dialog.gameObject, UIManager.GetInstance().GetRewardDialogPrefab().gameObject).GetComponent<RewardBase>();
			foreach (ReceivedReward reward in _rewardList)
			{
				rewardDialog.AddReward(reward);
			}
			rewardDialog.EndCreate();
			dialog.OnClose = () =>
			{
				GameMgr.GetIns().GetInputMgr().isBackKeyEnable = true;
				SealedController.RemoveDataAndAsset();
				UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage);
			};
		}

		#endregion
	}
}
