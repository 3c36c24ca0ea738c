/*
 * Starts and drives playback of a recorded battle. StartPlayReplay fills the shared
 * Data.ReplayBattleInfo, records the scene to return to, and constructs the controller. The
 * controller marks GameMgr as a replay, picks the battle type, creates a room-watch matching and
 * both players, and runs SetUpBattle on UIManager. After the network agent exists, the replay's
 * turn order, player info and decks go into GameMgr, and a coroutine waits for the battle scene to
 * load before entering it. When the opening starts, the recorded play_list goes to a
 * ReplayDataHandler.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Wizard;
using Wizard.RoomMatch;

namespace Wizard.Replay
{
    public class ReplayController
    {
        /// <summary>
        /// Set only when the battle opening starts, as the battle manager cast to
        /// NetworkReplayBattleMgr.
        /// </summary>
        private NetworkReplayBattleMgr _networkBattleMgr;
        private float _constWaitTime;

        public Coroutine waitCor;

        private Wizard.RoomMatch.Player OwnTarget;
        private Wizard.RoomMatch.Player OppoTarget;

        public ReplayDataHandler _replayDataHandler { get; private set; }

        /// <summary>
        /// Replaced by Data.ReplayBattleInfo.play_list in the constructor and handed unchanged to
        /// ReplayDataHandler.
        /// </summary>
        private Dictionary<string, object> ReplayLog = new Dictionary<string, object>();
        private Matching _matching;

        /// <summary>
        /// Copies the result, two-pick flag, battle type and format from replayInfo into the shared
        /// replay state, then calls the second overload. The rest of ReplayBattleInfo must already
        /// hold this replay's data.
        /// </summary>
        public static void StartPlayReplay(ReplayInfoItem replayInfo, UIManager.ViewScene backScene, UIManager.ChangeViewSceneParam backSceneParam = null)
        {
            Data.ReplayBattleInfo.is_win = replayInfo.is_win;
            Data.ReplayBattleInfo.is_two_pick = replayInfo.BattleParameter.IsTwoPick;
            Data.ReplayBattleInfo._battleType = (int)replayInfo.BattleParameter.BattleType;
            Data.CurrentFormat = replayInfo.BattleFormat;

            StartPlayReplay(backScene, backSceneParam);
        }

        /// <summary>
        /// Callers of this overload must have filled Data.ReplayBattleInfo themselves. The new
        /// controller is not stored here; it stays reachable through the coroutines it starts on
        /// UIManager and later through NetworkReplayBattleMgr.ReplayController.
        /// </summary>
        public static void StartPlayReplay(UIManager.ViewScene backScene, UIManager.ChangeViewSceneParam backSceneParam = null)
        {
            Data.ReplayBattleInfo.SetReplayEndBackScene(backScene, backSceneParam);
            new ReplayController();
        }

        public ReplayController()
        {
            GameMgr.GetIns().IsReplayBattle = true;

            int battleType = Data.ReplayBattleInfo._battleType;

            // CrisisJudgement, FreeTwoPick and TwoPickLeague are kept as recorded. Every other
            // type becomes RoomTwoPick or RoomBattle depending on is_two_pick, so a recorded
            // TwoPickLeague stays as it is while any other two-pick replay plays as RoomTwoPick.
            switch (battleType)
            {
                case (int)DataMgr.BattleType.CrisisJudgement:
                case (int)DataMgr.BattleType.FreeTwoPick:
                case (int)DataMgr.BattleType.TwoPickLeague:
                    GameMgr.GetIns().GetDataMgr().m_BattleType = (DataMgr.BattleType)battleType;
                    break;
                default:
                    if (Data.ReplayBattleInfo.is_two_pick)
                    {
                        GameMgr.GetIns().GetDataMgr().m_BattleType = DataMgr.BattleType.RoomTwoPick;
                    }
                    else
                    {
                        GameMgr.GetIns().GetDataMgr().m_BattleType = DataMgr.BattleType.RoomBattle;
                    }
                    break;
            }

            _matching = new Matching_RoomWatch();

            ReplayLog = Data.ReplayBattleInfo.play_list;

            OwnTarget = new ReplayOwner();
            OppoTarget = new ReplayVisitor();
                        
            // The players are filled before SetUpBattle starts, because ParseReplayData later
            // compares first_turn against OwnTarget.ViewerId.
            SetupUserInfo(null, OwnTarget);
            SetupUserInfo(null, OppoTarget);

            UIManager.GetInstance().StartCoroutine(SetUpBattle());
        }

        /// <summary>
        /// SetupReplayData runs only after the CreateRealTimeNetworkBattleAgent coroutine
        /// completes, so the agent exists before GameMgr receives the replay data.
        /// </summary>
        IEnumerator SetUpBattle()
        {
            yield return UIManager.GetInstance().StartCoroutine(ToolboxGame.CreateRealTimeNetworkBattleAgent(null));

            SetupReplayData();
        }

        /// <summary>
        /// Copies the owner's or the opponent's profile from Data.ReplayBattleInfo according to
        /// player.IsOwner. Only the opponent side sets IsChaosSkinOverride.
        /// </summary>
        void SetupUserInfo(RoomBattleWatchTaskBase.UserInfo reveive, Player player)
        {
            if (player.IsOwner)
            {
                player.ViewerId = Data.ReplayBattleInfo.viewer_id;
                player.Name = Data.ReplayBattleInfo.name;
                player.Emblem = Data.ReplayBattleInfo.emblem_id;
                player.Degree = Data.ReplayBattleInfo.degree_id;
                player.Country = Data.ReplayBattleInfo.country_code;
                player.BattlePoint = Data.ReplayBattleInfo.battle_point;
                player.Rank = Data.ReplayBattleInfo.rank;
                player.IsOfficialUser = Data.ReplayBattleInfo.IsOfficialUser;
                player.NtHonour = Data.ReplayBattleInfo.ntHonour_id;
                player.ChaosId = Data.ReplayBattleInfo.ChaosId;
            }
            else
            {
                player.ViewerId = Data.ReplayBattleInfo.opponent_viewer_id;
                player.Name = Data.ReplayBattleInfo.opponent_name;
                player.Emblem = Data.ReplayBattleInfo.opponent_emblem_id;
                player.Degree = Data.ReplayBattleInfo.opponent_degree_id;
                player.Country = Data.ReplayBattleInfo.opponent_country_code;
                player.BattlePoint = Data.ReplayBattleInfo.opponent_battle_point;
                player.Rank = Data.ReplayBattleInfo.opponent_rank;
                player.IsOfficialUser = Data.ReplayBattleInfo.IsOpponentOfficialUser;
                player.NtHonour = Data.ReplayBattleInfo.opponent_ntHonour_id;
                player.ChaosId = Data.ReplayBattleInfo.OpponentChaosId;
                player.IsChaosSkinOverride = Data.ReplayBattleInfo.IsChaosSkinOverride;
            }
        }

        /// <summary>
        /// GameMgr receives turn order, player info and decks first. The players are then copied
        /// again from ReplayBattleInfo and the matching screen is prepared. Only after that does
        /// the wait for the battle scene begin.
        /// </summary>
        private void SetupReplayData()
        {
            ParseReplayData();

            SetupUserInfo(null, OwnTarget);
            SetupUserInfo(null, OppoTarget);

            OnReplayReady();

            waitCor = UIManager.GetInstance().StartCoroutine(WaitTillBattleCreate());
        }

        IEnumerator WaitTillBattleCreate()
        {
            // Polls once per frame until a battle manager exists and its SBattleLoad reports
            // isLoadEnd; a manager with no loader keeps the loop waiting.
            while (BattleManagerBase.GetIns() == null || BattleManagerBase.GetIns().SBattleLoad == null || !BattleManagerBase.GetIns().SBattleLoad.isLoadEnd)
            {
                yield return null;
            }

            UIManager.GetInstance().ShowFooterMenu(false);
            _matching.GotoBattle();

            // The battle manager must be a NetworkReplayBattleMgr at this point, because the
            // as-cast result is dereferenced at once. The handler shows the forward, skip and stop
            // buttons, registers this controller, and then starts playback of the log.
            BattleManagerBase.GetIns().OnStartOpening += (bool flag) =>
            {
                _networkBattleMgr = BattleManagerBase.GetIns() as NetworkReplayBattleMgr;
                _networkBattleMgr.ReplayForwardBtn.gameObject.SetActive(true);
                _networkBattleMgr.ReplaySkipBtn.gameObject.SetActive(true);
                _networkBattleMgr.StopReplayBtn.gameObject.SetActive(true);

                _networkBattleMgr.ReplayController = this;

                _replayDataHandler = new ReplayDataHandler(_networkBattleMgr,null, _constWaitTime);
                _replayDataHandler.OnBattleReceived(ReplayLog);
            };
        }

        /// <summary>
        /// レプレイ準備完了イベント
        /// </summary>
        void OnReplayReady()
        {
            //マッチング画面作製
            UIManager.GetInstance().createInSceneLoadingMatching(true, false);
            // The matching view is created before FirstSetting receives the class id, deck id and
            // default-deck flag currently held by DataMgr.
            UIManager.GetInstance().closeInSceneLoading(true);

            int playClassId = GameMgr.GetIns().GetDataMgr().GetPlayerClassId();
            int selectDeckId = GameMgr.GetIns().GetDataMgr().GetSelectDeckId();
            bool isDefDeck = GameMgr.GetIns().GetDataMgr().GetSelectDefDeck();
            _matching.FirstSetting(playClassId, selectDeckId, isDefDeck, false);
        }

        /// <summary>
        /// Returns 0 when id is the owner's viewer id and 1 otherwise. With an owner id of 100, a
        /// first_turn of 100 gives 0 and a first_turn of 200 gives 1.
        /// </summary>
        int DecideFirstUser(int id)
        {
            return (id == OwnTarget.ViewerId) ? 0 : 1;
        }

        bool IsOwner(int id)
        {
            return (id == OwnTarget.ViewerId) ? true : false;
        }

        void ParseReplayData()
        {
            var firstId = Data.ReplayBattleInfo.first_turn;
            GameMgr.GetIns().GetNetworkUserInfoData().TurnState = DecideFirstUser(firstId);

            var own = ParseData(OwnTarget);
            var oppo = ParseData(OppoTarget);

            GameMgr.GetIns().SettingSelfInfo(own, true);
            GameMgr.GetIns().SettingOpponentInfo(oppo, true);

            GameMgr.GetIns().GetNetworkUserInfoData().SetSelfDeck(Data.ReplayBattleInfo.deck);
            GameMgr.GetIns().GetNetworkUserInfoData().SetOppoDeck(Data.ReplayBattleInfo.opponent_deck);

        }

        /// <summary>
        /// GameMgr内で使っているDictionaryへ、ReplayDataを変換
        /// </summary>
        Dictionary<string, object> ParseData(Player player)
        {
            // A new dictionary is built on each call and passed to SettingSelfInfo or
            // SettingOpponentInfo. fieldId and seed are the same for both sides, while the id keys
            // come from the owner or opponent fields of ReplayBattleInfo according to
            // player.IsOwner.
            Dictionary<string, object> ownInfo = new Dictionary<string, object>();

            var fieldid = "fieldId";
            if (!ownInfo.ContainsKey(fieldid))
                ownInfo.Add(fieldid, Data.ReplayBattleInfo.field_id);

            var seed = "seed";
            if (!ownInfo.ContainsKey(seed))
                ownInfo.Add(seed, Data.ReplayBattleInfo.seed);

            if (player.IsOwner)
            {
                var viewerId = "viewerId";
                if (!ownInfo.ContainsKey(viewerId))
                    ownInfo.Add(viewerId, Data.ReplayBattleInfo.viewer_id);

                var charaId = "charaId";
                if (!ownInfo.ContainsKey(charaId))
                    ownInfo.Add(charaId, Data.ReplayBattleInfo.chara_id);

                var classId = "classId";
                if (!ownInfo.ContainsKey(classId))
                    ownInfo.Add(classId, Data.ReplayBattleInfo.class_id);

                var sleeveId = "sleeveId";
                if (!ownInfo.ContainsKey(sleeveId))
                    ownInfo.Add(sleeveId, Data.ReplayBattleInfo.sleeve_id);

                var chaosId = "chaosId";
                if (!ownInfo.ContainsKey(chaosId))
                    ownInfo.Add(chaosId, Data.ReplayBattleInfo.ChaosId);
            }
            else
            {
                var viewerId = "viewerId";
                if (!ownInfo.ContainsKey(viewerId))
                    ownInfo.Add(viewerId, Data.ReplayBattleInfo.opponent_viewer_id);

                var charaId = "charaId";
                if (!ownInfo.ContainsKey(charaId))
                    ownInfo.Add(charaId, Data.ReplayBattleInfo.opponent_chara_id);

                var classId = "classId";
                if (!ownInfo.ContainsKey(classId))
                    ownInfo.Add(classId, Data.ReplayBattleInfo.opponent_class_id);

                var sleeveId = "sleeveId";
                if (!ownInfo.ContainsKey(sleeveId))
                    ownInfo.Add(sleeveId, Data.ReplayBattleInfo.opponent_sleeve_id);

                var chaosId = "chaosId";
                if (!ownInfo.ContainsKey(chaosId))
                    ownInfo.Add(chaosId, Data.ReplayBattleInfo.OpponentChaosId);
            }

            // Rank, degree, emblem, honour, country and name come from the Player object, so
            // SetupUserInfo must have run first.
            var rank = "rank";
            if (!ownInfo.ContainsKey(rank))
                ownInfo.Add(rank, player.Rank);

            var degreeId = "degreeId";
            if (!ownInfo.ContainsKey(degreeId))
                ownInfo.Add(degreeId, player.Degree);

            var emblemdId = "emblemId";
            if (!ownInfo.ContainsKey(emblemdId))
                ownInfo.Add(emblemdId, player.Emblem);

            var ntHonourId = "honourId";
            if (!ownInfo.ContainsKey(ntHonourId))
                ownInfo.Add(ntHonourId, player.NtHonour);

            // A null or empty country or name is stored as an empty string.
            var country = "country_code";
            if (!ownInfo.ContainsKey(country))
                ownInfo.Add(country, string.IsNullOrEmpty(player.Country) ? "" : player.Country);

            var userName = "userName";
            if (!ownInfo.ContainsKey(userName))
                ownInfo.Add(userName, string.IsNullOrEmpty(player.Name) ? "" : player.Name);

            var isOfficial = "isOfficial";
            if (!ownInfo.ContainsKey(isOfficial))
                ownInfo.Add(isOfficial, player.IsOfficialUser);

            // Both sides get the same isChaosSkinOverride value from ReplayBattleInfo.
            var isChaosSkinOverride = "isChaosSkinOverride";
            if (!ownInfo.ContainsKey(isChaosSkinOverride))
                ownInfo.Add(isChaosSkinOverride, Data.ReplayBattleInfo.IsChaosSkinOverride);

            return ownInfo;
        }
    }

    /// <summary>
    /// Owner side of the replay: IsOwner is always true, and Deck returns whatever SelectDeck last
    /// stored, which is null before any call.
    /// </summary>
    public class ReplayOwner : Player
    {
        private DeckData m_deck;

        public override bool IsOwner
        {
            get { return true; }
        }

        public override DeckData Deck
        {
            get { return m_deck; }
        }

        public override void SelectDeck(DeckData deck)
        {
            m_deck = deck;
            base.SelectDeck(deck);
        }
    }

    /// <summary>
    /// Opponent side of the replay: IsOwner is always false and Deck is always null.
    /// </summary>
    public class ReplayVisitor : Player
    {
        public override bool IsOwner
        {
            get { return false; }
        }

        public override DeckData Deck
        {
            get { return null; }
        }
    }
}
