/*
 * Rebuilds an interrupted network battle from the saved Data.BattleRecoveryInfo and leads the
 * client back into it. The constructor picks a Matching object for the battle type, starts its
 * connection checker, and launches a coroutine that waits for the realtime network agent to exist.
 * It then parses both player profiles, fills DataMgr with decks and cosmetics, starts recovery on
 * the agent, and waits for the battle scene to finish loading before entering the battle. When the
 * battle opening starts, a RecoveryDataHandler is created to replay the recovered state. A
 * connection error goes to ReturnTitle, which stops the pending recovery coroutines and offers a
 * reset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard.RoomMatch;

namespace Wizard.Battle.Recovery
{
  public class RecoveryController
  {
    /// <summary>
    /// Set only in RecoveryEndToChangeBattleScene through an 'as' cast, so it is null if the
    /// running battle manager is not a NetworkBattleManagerBase.
    /// </summary>
    private NetworkBattleManagerBase _networkBattleMgr;
    /// <summary>
    /// Chosen in the constructor from the battle type, with room types going through ResetRoomInfo;
    /// the Story and Practice cases leave it unassigned.
    /// </summary>
    private Matching _matchingInstance;
    /// <summary>
    /// Stays null until the battle manager raises OnStartOpening after the scene change.
    /// </summary>
    public RecoveryDataHandler RecoveryDataHandlerInstance { get; private set; }

    /// <summary>
    /// These events are passed to RecoveryDataHandler by value when it is built, so only handlers
    /// subscribed before the battle opening starts reach it.
    /// </summary>
    public event Action OnFinishRecoveringData;

    public event Action OnFinishRecoveryLogSync;

    public bool IsMariganFinished
    {
      get
      {
        // Read from the recovery info on every access, so it reflects whatever that shared object
        // currently holds.
        return Data.BattleRecoveryInfo.IsMulliganEnd;
      }
    }

    /// <summary>
    /// Null for non-AI battles; OnRecoveryReady dereferences it whenever GameMgr reports
    /// IsAINetwork, so AI recoveries must supply it.
    /// </summary>
    public RecoveryOperationInfo AIBattleRecoveryData { get; private set; }

    /// <summary>
    /// Holds the coroutines started by SetupRecoveryData so that ReturnTitle can stop them if the
    /// connection fails mid-recovery.
    /// </summary>
    private List<Coroutine> _recoveryCoroutineList = new List<Coroutine>();

    /// <summary>
    /// The order matters: ConnectNode reads _matchingInstance, so the battle-type switch must run
    /// first, and the setup coroutine starts last.
    /// </summary>
    public RecoveryController(RecoveryOperationInfo aiBattleRecoveryData = null)
    {
      this.AIBattleRecoveryData = aiBattleRecoveryData;
      Format selectedFormatOnRopeServer = Data.CurrentFormat;
      // Format.Max is replaced by the high-rank format when that format is to be displayed; any
      // other format, or a false display check, keeps the current format for the rank texture.
      if (selectedFormatOnRopeServer == Format.Max && GameMgr.GetIns().GetDataMgr().IsDipslayHighRankFormat())
        selectedFormatOnRopeServer = PlayerStaticData.HighRankFormat();
      PlayerStaticData.LoadUserRankTexture(selectedFormatOnRopeServer);
      switch (GameMgr.GetIns().GetDataMgr().m_BattleType)
      {
        case DataMgr.BattleType.FreeBattle:
          this._matchingInstance = (Matching) new Matching_Free();
          break;
        case DataMgr.BattleType.RankBattle:
          this._matchingInstance = (Matching) new Matching_RankMatch();
          break;
        case DataMgr.BattleType.ColosseumNormal:
        case DataMgr.BattleType.ColosseumTwoPick:
        case DataMgr.BattleType.ColosseumHof:
        case DataMgr.BattleType.ColosseumWindFall:
          this._matchingInstance = (Matching) new Matching_Colosseum();
          break;
        case DataMgr.BattleType.RoomBattle:
          // Open rooms are rebuilt as best-of-one with no two-pick format, RoomTwoPick takes its
          // rule and two-pick format from the recovered battle parameters, and Backdraft is fixed
          // to best-of-one with the Backdraft format.
          this.ResetRoomInfo(NetworkDefine.ServerBattleType.OpenRoom, Data.BattleRecoveryInfo, RoomConnectController.BattleRule.Bo1, Format.Max, TwoPickFormat.None, false);
          break;
        case DataMgr.BattleType.RoomTwoPick:
          this.ResetRoomInfo(NetworkDefine.ServerBattleType.RoomTwoPick, Data.BattleRecoveryInfo, Data.BattleRecoveryInfo.BattleParameterInstance.Rule, Format.Max, Data.BattleRecoveryInfo.BattleParameterInstance.TwoPickFormat, false);
          break;
        case DataMgr.BattleType.TwoPickBackdraft:
          this.ResetRoomInfo(NetworkDefine.ServerBattleType.RoomTwoPick, Data.BattleRecoveryInfo, RoomConnectController.BattleRule.Bo1, Format.Max, TwoPickFormat.Backdraft, false);
          break;
        case DataMgr.BattleType.TwoPick:
          this._matchingInstance = (Matching) new Matching_TwoPick();
          break;
        case DataMgr.BattleType.Sealed:
          this._matchingInstance = (Matching) new Matching_Sealed();
          break;
        case DataMgr.BattleType.Story:
        case DataMgr.BattleType.Practice:
          break;
      }
      this.ConnectNode();
      // The coroutine runs on the UIManager instance, which hosts every coroutine this class
      // starts.
      UIManager.GetInstance().StartCoroutine((IEnumerator) this.WaitRealtimeObjectCreateToSetupRecoveryData());
    }

    /// <summary>
    /// Builds a room matching with the recovered convention and gathering flags, gives it the
    /// battle parameters, and stores the opponent's display data; those opponent fields come from
    /// Data.BattleRecoveryInfo, which is also what every call here passes in.
    /// </summary>
    private void ResetRoomInfo(NetworkDefine.ServerBattleType battleType, BattleRecoveryInfo battleRecoveryInfo, RoomConnectController.BattleRule roomRule, Format format, TwoPickFormat deckFormatType, bool isOpenDeckRule)
    {
      this._matchingInstance = (Matching) new Matching_Room(battleRecoveryInfo._isConventionRoom, battleRecoveryInfo.IsGatheringRoom);
      ((Matching_Room) this._matchingInstance).SetBattleParameter(new BattleParameter(battleType, format, deckFormatType, roomRule, isOpenDeckRule));
      // The first argument is the inverse of is_owner, so an owner passes false and a guest passes
      // true.
      RoomBase.SettingOpponentDispData(!Data.BattleRecoveryInfo.is_owner, Data.BattleRecoveryInfo.opponent_name, Data.BattleRecoveryInfo.opponent_emblem_id, Data.BattleRecoveryInfo.opponent_degree_id, Data.BattleRecoveryInfo.opponent_country_code, Data.BattleRecoveryInfo.opponent_rank, Data.BattleRecoveryInfo.IsOpponentOfficialUser, Data.BattleRecoveryInfo.OpponentHighFormatRank, Data.BattleRecoveryInfo.opponent_ntHonour_id);
    }

    /// <summary>
    /// Polls once per frame, keeping offline matching updated until the agent exists, then flags
    /// the agent not to play incoming data before recovery setup.
    /// </summary>
    private IEnumerator WaitRealtimeObjectCreateToSetupRecoveryData()
    {
      while (ToolboxGame.RealTimeNetworkAgent == null)
      {
        this._matchingInstance.UpdateOffLineMatching();
        yield return null;
      }
      ToolboxGame.RealTimeNetworkAgent._isNotPlayReceivingData = true;
      this.SetupRecoveryData();
    }

    private void SetupRecoveryData()
    {
      // Parsing must come first: it stores the self deck that OnRecoveryReady reads back through
      // GetSelfDeck for non-AI battles.
      this.ParseRecoveryData();
      this.OnRecoveryReady();
      // Recovery resumes from the saved play and publish sequence numbers for this battle id.
      ToolboxGame.RealTimeNetworkAgent.StartRecovery(Data.BattleRecoveryInfo.battle_id.ToString(), Data.BattleRecoveryInfo.Play_seq, Data.BattleRecoveryInfo.Pub_seq);
      if (!GameMgr.GetIns().IsAINetwork)
        this._recoveryCoroutineList.Add(UIManager.GetInstance().StartCoroutine(this.RealtimeOpenToRecoveryStart()));
      this._recoveryCoroutineList.Add(UIManager.GetInstance().StartCoroutine(this.WaitTillBattleCreate()));
    }

    /// <summary>
    /// Waits until the agent reports an open connection, then sends RecoveryStart with no payload
    /// and no callback.
    /// </summary>
    private IEnumerator RealtimeOpenToRecoveryStart()
    {
      while (!ToolboxGame.RealTimeNetworkAgent.IsOpen())
        yield return null;
      ToolboxGame.RealTimeNetworkAgent.EmitMsgPack(NetworkBattleDefine.NetworkBattleURI.RecoveryStart, (Dictionary<string, object>) null, (Action) null, true, -1, true, false);
    }

    private IEnumerator WaitTillBattleCreate()
    {
      // Needs a battle manager, its loader, a finished load and an open connection together; the
      // null checks are ordered so each later check only runs once the earlier objects exist.
      while (BattleManagerBase.GetIns() == null || BattleManagerBase.GetIns().SBattleLoad == null || !BattleManagerBase.GetIns().SBattleLoad.isLoadEnd || !ToolboxGame.RealTimeNetworkAgent.IsOpen())
        yield return null;
      this.RecoveryEndToChangeBattleScene();
    }

    private void RecoveryEndToChangeBattleScene()
    {
      this._networkBattleMgr = BattleManagerBase.GetIns() as NetworkBattleManagerBase;
      ToolboxGame.RealTimeNetworkAgent.SetNetworkBattleMgr(this._networkBattleMgr);
      // The opening handler is attached before StartBattleScene so it is in place when the opening
      // begins; inside it the controller is linked into the network battle manager and the
      // recovered data is applied.
      BattleManagerBase.GetIns().OnStartOpening += _ =>
      {
        this._networkBattleMgr._recoveryController = this;
        this.RecoveryDataHandlerInstance = new RecoveryDataHandler(this._networkBattleMgr, this.OnFinishRecoveringData, this.OnFinishRecoveryLogSync, this.AIBattleRecoveryData);
        this.RecoveryDataHandlerInstance.OnBattleReceived();
      };
      this._matchingInstance.GotoBattle();
      BattleManagerBase.GetIns().SBattleLoad.StartBattleScene();
    }

    private void RecoveryReturnScene()
    {
      if (!this._matchingInstance.GetMatchingDataReady())
        UIManager.GetInstance().OffViewAll();
      ToolboxGame.DestroyNetworkAgent();
      if (this._matchingInstance is Matching_Room)
        RoomBase.ResetOpponentData();
      if (this._matchingInstance.GetMatchingDataReady() && GameMgr.GetIns().GetBattleCtrl() != null)
      {
        UIManager.GetInstance().StartCoroutine(this.BattleEndCoroutin(new Action(this.ChangeScene)));
      }
      else
      {
        UIManager.GetInstance().CloseInSceneLoadingMatching();
        this.ChangeScene();
      }
    }

    private void ChangeScene()
    {
      UIManager.ChangeViewSceneParam changeViewSceneParam = new UIManager.ChangeViewSceneParam();
      changeViewSceneParam.OnFinishChangeView = () =>
      {
        UIManager.GetInstance().CloseInSceneLoadingMatching();
        UIManager.GetInstance().CloseInSceneLoadingBattle();
      };
      UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage, changeViewSceneParam, null);
    }

    /// <summary>
    /// Waits for the battle manager and its load to finish, runs BattleEnd to completion, and only
    /// then invokes the callback.
    /// </summary>
    private IEnumerator BattleEndCoroutin(Action callback)
    {
      while (BattleManagerBase.GetIns() == null)
        yield return null;
      // The loader is fetched once and reused for the rest of the wait.
      SBattleLoad battleLoad = BattleManagerBase.GetIns().SBattleLoad;
      while (!battleLoad.isLoadEnd)
        yield return null;
      yield return GameMgr.GetIns().GetBattleCtrl().BattleEnd((Action) null);
      callback();
    }

    /// <summary>
    /// Starts the matching's connection checker in connect-only mode and routes its connection
    /// errors to ReturnTitle.
    /// </summary>
    private void ConnectNode()
    {
      MatchingNetworkConnectChecker connectChecker = this._matchingInstance._matchingNetworkConnectCheker;
      connectChecker.Start();
      connectChecker.OnConnectError = new Action(this.ReturnTitle);
      string battleId = Data.BattleRecoveryInfo.battle_id.ToString();
      if (GameMgr.GetIns().GetDataMgr().IsRoomBattleType())
        battleId = Data.BattleRecoveryInfo.roomId.ToString();
      connectChecker.SetBattleId(battleId);
      connectChecker.SetConnectOnly();
    }

    /// <summary>
    /// Stops every recorded recovery coroutine, clears the list, and shows a close dialog with only
    /// a back-to-title button.
    /// </summary>
    public void ReturnTitle()
    {
      for (int index = 0; index < this._recoveryCoroutineList.Count; ++index)
      {
        Coroutine coroutine = this._recoveryCoroutineList[index];
        UIManager.GetInstance().StopCoroutine(coroutine);
        coroutine = null;
      }
      this._recoveryCoroutineList.Clear();
      SystemText systemText = Data.SystemText;
      DialogBase dialogBase = UIManager.GetInstance().CreateDialogClose(true);
      dialogBase.SetSize(DialogBase.Size.M);
      dialogBase.SetTitleLabel(systemText.Get("ErrorHeader_0012"));
      dialogBase.SetText(systemText.Get("Error_0012"), false);
      dialogBase.AddButton(DialogBase.ButtonType.BackToTitle, true, null);
      dialogBase.SetPanelDepth(6000);
      dialogBase.SetFadeButtonEnabled(false);
      // If a battle controller exists and matching data is ready, the battle is ended first and
      // the reset runs afterwards; otherwise the reset runs at once.
      dialogBase.onPushButton1 += () =>
      {
        if (this._matchingInstance.GetMatchingDataReady() && GameMgr.GetIns().GetBattleCtrl() != null)
        {
          UIManager.GetInstance().StartCoroutine(this.BattleEndCoroutin(new Action(this.SoftwareReset)));
        }
        else
        {
          this.SoftwareReset();
        }
      };
    }

    private void SoftwareReset()
    {
      Wizard.SoftwareReset.exec(null);
    }

    /// <summary>
    /// Switches the loading screen to the matching loader, then loads decks and cosmetics into
    /// DataMgr from AI recovery data or from the parsed network profiles.
    /// </summary>
    private void OnRecoveryReady()
    {
      UIManager.GetInstance().createInSceneLoadingMatching(true, false);
      UIManager.GetInstance().closeInSceneLoading(true);
      DataMgr dataMgr = GameMgr.GetIns().GetDataMgr();
      List<int> playerDeckCardIds = null;
      if (GameMgr.GetIns().IsAINetwork)
        playerDeckCardIds = this.AIBattleRecoveryData.SetupInfo.PlayerInfo.DeckCardInfos.Select(i =>
        {
          if (i == null)
            return 100011010;
          return i.CardId.Value;
        }).ToList();
      else
        playerDeckCardIds = GameMgr.GetIns().GetNetworkUserInfoData().GetSelfDeck().Select(i => i.CardId).ToList();
      dataMgr.SetCurrentDeckData(playerDeckCardIds);
      dataMgr.SetPlayerCharaId(Data.BattleRecoveryInfo.chara_id);
      dataMgr.SetPlayerSleeveId(Data.BattleRecoveryInfo.sleeve_id);
      dataMgr.SetSelectDeckFormat(Data.BattleRecoveryInfo.deck_format);
      if (GameMgr.GetIns().IsAINetwork)
      {
        List<int> enemyDeckCardIds = this.AIBattleRecoveryData.SetupInfo.EnemyInfo.DeckCardInfos.Select(i =>
        {
          if (i == null)
            return 100011010;
          return i.CardId.Value;
        }).ToList();
        dataMgr.SetCurrentEnemyDeckData(enemyDeckCardIds);
        dataMgr.SetEnemyCharaId(this.AIBattleRecoveryData.SetupInfo.EnemyInfo.CharaId);
        dataMgr.SetEnemySleeveId(this.AIBattleRecoveryData.SetupInfo.EnemyInfo.SleeveId);
      }
      else
      {
        List<int> enemyDeckCardIds = GameMgr.GetIns().GetNetworkUserInfoData().GetOpponentDeck().Select(i => i.CardId).ToList();
        dataMgr.SetCurrentEnemyDeckData(enemyDeckCardIds);
        // The enemy chara and sleeve here are filled from the opponent_ recovery fields
        // (opponent_chara_id, opponent_sleeve_id).
        dataMgr.SetEnemyCharaId(Data.BattleRecoveryInfo.opponent_chara_id);
        dataMgr.SetEnemySleeveId(Data.BattleRecoveryInfo.opponent_sleeve_id);
      }
      int playerClassId = dataMgr.GetPlayerClassId();
      int selectDeckId = dataMgr.GetSelectDeckId();
      bool selectDefDeck = dataMgr.GetSelectDefDeck();
      bool isTrialDeck = PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.LAST_BATTLE_IS_TRIALDECK);
      // FirstSetting gets the class and deck selection already stored in DataMgr, with true as its
      // last argument.
      this._matchingInstance.FirstSetting(playerClassId, selectDeckId, selectDefDeck, true);
      // A trial deck is rebuilt unless the recovered two-pick format is Chaos; in that case, for
      // two-pick battle types, the two-pick branch runs instead.
      if (isTrialDeck && Data.BattleRecoveryInfo.BattleParameterInstance.TwoPickFormat != TwoPickFormat.Chaos)
      {
        DeckData deckData = new DeckData(Format.Max, DeckAttributeType.TrialDeck);
        deckData.SetDeckID(selectDeckId);
        deckData.SetDeckClassID(playerClassId);
        deckData.SetCardIdList(playerDeckCardIds, false);
        deckData.SetDeckName(PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.LAST_BATTLE_NAME_TRIALDECK));
        dataMgr.SetSelectDeckId(deckData.GetDeckID());
        dataMgr.SetSelectDefDeck(false);
        dataMgr.SetSelectTrialDeck(true);
        dataMgr.SetPlayerCharaIdBySkinId(deckData.GetSkinId(false));
      }
      else if (dataMgr.IsTwoPickBattleType())
      {
        // Two-pick decks are rebuilt with id 0, a fixed sleeve id, the class name as deck name,
        // and the recovered card list.
        DeckData deckData = new DeckData(Format.Max, DeckAttributeType.Invalid);
        deckData.SetDeckID(0);
        deckData.SetDeckClassID(playerClassId);
        deckData.SetDeckSleeveID(3000011L);
        deckData.SetDeckName(GameMgr.GetIns().GetDataMgr().GetClanNameByKey(playerClassId));
        deckData.SetCardIdList(playerDeckCardIds, false);
        dataMgr.SetSelectDeckId(deckData.GetDeckID());
        dataMgr.SetSelectDefDeck(false);
        // Chaos takes the skin from the recovered chara id; other formats take it from the rebuilt
        // deck.
        if (Data.BattleRecoveryInfo.BattleParameterInstance.TwoPickFormat == TwoPickFormat.Chaos)
          dataMgr.SetPlayerCharaIdBySkinId(Data.BattleRecoveryInfo.chara_id);
        else
          dataMgr.SetPlayerCharaIdBySkinId(deckData.GetSkinId(false));
        dataMgr._roomTwoPickDeckData = deckData;
        // Backdraft writes the enemy's class id into both the shared two-pick info and the rebuilt
        // deck; other types use the player's class.
        if (dataMgr.m_BattleType == DataMgr.BattleType.TwoPickBackdraft)
        {
          Data.RoomTwoPickInfo.deckData.classId = dataMgr.GetEnemyClassId();
          dataMgr._roomTwoPickDeckData.SetDeckClassID(dataMgr.GetEnemyClassId());
        }
        else
          Data.RoomTwoPickInfo.deckData.classId = playerClassId;
        Data.RoomTwoPickInfo.deckData.entryId = 0;
        Data.RoomTwoPickInfo.deckData.isSelectCompleted = true;
        // The shared two-pick deck is marked as a finished selection with entry id 0 and the
        // rebuilt cards.
        Data.RoomTwoPickInfo.deckData.cardIds = deckData.GetCardIdList().ToArray();
        Data.RoomTwoPickBeforeBattleInfo.SetSelfClassIdTwoPickDraftData(playerClassId);
        if (Data.BattleRecoveryInfo.BattleParameterInstance.TwoPickFormat == TwoPickFormat.Chaos)
        {
          // For Chaos, the shared candidate record receives the recovered chaos, chara and class
          // ids.
          Wizard.Scripts.Network.Data.TableData.Arena.TwoPick.CandidateChaos candidateChaos = Data.RoomTwoPickInfo.CandidateChaos;
          candidateChaos.SelectedChaosId = Data.BattleRecoveryInfo.ChaosId;
          candidateChaos.SelectedCharaId = Data.BattleRecoveryInfo.chara_id;
          candidateChaos.SelectedClassId = Data.BattleRecoveryInfo.class_id;
        }
      }
      // The node server URL is stored only while the realtime agent object is alive, using Unity's
      // object truth test.
      if ((bool) (UnityEngine.Object) ToolboxGame.RealTimeNetworkAgent)
        Cute.CustomPreference.SetNodeServerURL(Data.BattleRecoveryInfo.node_server_url);
    }

    /// <summary>
    /// Maps the first-turn viewer id to a turn state: 0 when it equals the local viewer id, 1
    /// otherwise; for example, if the opponent's id goes first the result is 1.
    /// </summary>
    private int DecideFirstUser(int id)
    {
      if (id == PlayerStaticData.UserViewerID)
        return 0;
      return 1;
    }

    private bool IsPlayer(int id)
    {
      if (id == PlayerStaticData.UserViewerID)
        return true;
      return false;
    }

    /// <summary>
    /// Sets the turn state, builds both profile dictionaries and hands them to GameMgr, then stores
    /// the self deck.
    /// </summary>
    private void ParseRecoveryData()
    {
      int first_turn = Data.BattleRecoveryInfo.first_turn;
      GameMgr.GetIns().GetNetworkUserInfoData().TurnState = this.DecideFirstUser(first_turn);
      Dictionary<string, object> selfInfo = this.ParseData(true);
      Dictionary<string, object> opponentInfo = this.ParseData(false);
      GameMgr.GetIns().SettingSelfInfo(selfInfo, true);
      GameMgr.GetIns().SettingOpponentInfo(opponentInfo, true);
      GameMgr.GetIns().GetNetworkUserInfoData().SetSelfDeck(Data.BattleRecoveryInfo.deck);
    }

    /// <summary>
    /// Builds the profile dictionary GameMgr expects; fieldId, seed and isChaosSkinOverride are
    /// shared, the self profile adds oppoId, and the opponent profile adds battle points, master
    /// rank data and the deck.
    /// </summary>
    private Dictionary<string, object> ParseData(bool isPlayer)
    {
      Dictionary<string, object> profile = new Dictionary<string, object>();
      profile.Add("fieldId", Data.BattleRecoveryInfo.field_id);
      profile.Add("seed", Data.BattleRecoveryInfo.seed);
      if (isPlayer)
      {
        profile.Add("viewerId", Data.BattleRecoveryInfo.viewer_id);
        profile.Add("oppoId", Data.BattleRecoveryInfo.opponent_viewer_id);
        profile.Add("charaId", Data.BattleRecoveryInfo.chara_id);
        profile.Add("classId", Data.BattleRecoveryInfo.class_id);
        profile.Add("sleeveId", Data.BattleRecoveryInfo.sleeve_id);
        profile.Add("rank", Data.BattleRecoveryInfo.rank);
        profile.Add("degreeId", Data.BattleRecoveryInfo.degree_id);
        profile.Add("emblemId", Data.BattleRecoveryInfo.emblem_id);
        profile.Add("country_code", Data.BattleRecoveryInfo.country_code);
        profile.Add("userName", Data.BattleRecoveryInfo.name);
        profile.Add("isOfficial", Data.BattleRecoveryInfo.IsOfficialUser);
        profile.Add("chaosId", Data.BattleRecoveryInfo.ChaosId);
        profile.Add("honourId", Data.BattleRecoveryInfo.ntHonour_id);
      }
      else
      {
        profile.Add("viewerId", Data.BattleRecoveryInfo.viewer_id);
        profile.Add("charaId", Data.BattleRecoveryInfo.opponent_chara_id);
        profile.Add("classId", Data.BattleRecoveryInfo.opponent_class_id);
        profile.Add("sleeveId", Data.BattleRecoveryInfo.opponent_sleeve_id);
        profile.Add("rank", Data.BattleRecoveryInfo.opponent_rank);
        profile.Add("degreeId", Data.BattleRecoveryInfo.opponent_degree_id);
        profile.Add("emblemId", Data.BattleRecoveryInfo.opponent_emblem_id);
        profile.Add("country_code", Data.BattleRecoveryInfo.opponent_country_code);
        profile.Add("userName", Data.BattleRecoveryInfo.opponent_name);
        profile.Add("battlePoint", Data.BattleRecoveryInfo.opponent_battle_point);
        profile.Add("isMasterRank", Data.BattleRecoveryInfo.is_opponent_master_rank);
        profile.Add("masterPoint", Data.BattleRecoveryInfo.opponent_master_point);
        profile.Add("isOfficial", Data.BattleRecoveryInfo.IsOpponentOfficialUser);
        profile.Add("chaosId", Data.BattleRecoveryInfo.OpponentChaosId);
        profile.Add("honourId", Data.BattleRecoveryInfo.opponent_ntHonour_id);
        profile.Add("deck", Data.BattleRecoveryInfo.opponent_deck);
      }
      profile.Add("isChaosSkinOverride", Data.BattleRecoveryInfo.IsChaosSkinOverride);
      return profile;
    }
  }
}
