/*
 * Turns the server's open-room battle recovery response into read-only state for rejoining a room.
 * Parse runs first: once base.Parse succeeds and result_reason is 0, it reads connection and room
 * data. It then reads the opponent or invite profile, win-class history and guild flags, and
 * finishes with ParseTwoPick for draft data. ParseDeckList is a separate public call that must
 * come after Parse, because it reads BattleParameterInstance and the same response. It fills
 * SelfDeckList and OpponentDeckList and then runs ParseBanDeck, which indexes both lists through
 * skippedSelfDeckEntries.
 */
using Wizard.RoomMatch;
using Wizard.Scripts.Network.Data.TableData.Arena;
using Wizard.Scripts.Network.Data.TableData.Arena.TwoPick;
using Wizard.Scripts.Network.Data.TaskData.Arena.TwoPick;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{
    public class OpenRoomBattleGetRecoveryParamTask : BaseTask
    {
        /// <summary>
        /// Fixes the endpoint. Unlike the other room tasks, this one does not switch endpoints by
        /// convention or gathering.
        /// </summary>
        public OpenRoomBattleGetRecoveryParamTask()
        {
            type = ApiType.Type.OpenRoomGetRecoverParam;
        }

        public string NodeURL { get; private set; }
        public int ResultReason { get; private set; }
        public string RoomID { get; private set; }
        public string DisplayRoomID { get; private set; }
        public BattleParameter BattleParameterInstance { get; private set; }
        public bool IsOwner { get; private set; }
        public RoomConnectController.FirstTurn FirstTurnType { get; private set; }
        public int OwnerWin { get; private set; }
        public int GuestWin { get; private set; }
        public string BattleId { get; private set; }
        public bool IsEnableGuildInviteButton { get; private set; }
        /// <summary>
        /// 未所持のカードを使用できるルールか 真に、使用可能。 
        /// </summary>
        public bool CanUseNonPossessionCard { get; set; }
        public bool IsEnableOpponentInfo { get; private set; }
        public PlayerData OpponentInfo { get; private set; }
        public PlayerData InviteData { get; private set; }
        public bool OpponentIsFriend { get; private set; }
        public bool OpponentIsSameGuildMember { get; private set; }
        public bool OpponentIsJoinGuild { get; private set; }
        public bool OwnIsJoingGuild { get; private set; }
        public ConventionInfo ConventionInfo { get; private set; }
        public GatheringInfo GatheringInfo { get; private set; }
        public int SkipSeqNumber { get; private set; }
        public List<DeckData> SelfDeckList { get; private set; }
        public List<DeckData> OpponentDeckList { get; private set; }
        public List<int> SelfWinClassIdList { get; private set; }
        public List<int> OpponentWinClassIdList { get; private set; }

        /// <summary>
        /// 前回のフルアウターが正常にできていないため、順位戦をクリアする必要があるかどうか 
        /// </summary>
        public bool IsNeedClearOwnerWinClassHistory { get; private set; }
        /// <summary>
        /// Maps returned by GetResultMapRoomRecovery. Parse reads their entries with a viewer id as
        /// the key, through GetResultMapCount.
        /// </summary>
        public Dictionary<int, List<InitializeRoomBattle.Result>> SelfWinClassListRawData { get; private set; }
        public Dictionary<int, List<InitializeRoomBattle.Result>> OpponentWinClassListRawData { get; private set; }
        public DeckData SelfBanDeck { get; private set; }
        public DeckData OpponentBanDeck { get; private set; }
        public bool IsOwnerSelectRematch { get; private set; }
        /// <summary>
        /// Holds the 1-based selfDeck entry numbers that matched no local deck. ParseBanDeck uses
        /// them to turn a server entry number into an index in SelfDeckList. ParseDeckList clears
        /// them only when selfDeck has entries.
        /// </summary>
        private readonly List<int> skippedSelfDeckEntries = new List<int>();

        #region TwoPick
        /// <summary>
        /// ドラフトで所属クラス 
        /// </summary>
        public CandidateClass CandidateClass { get; private set; }

        /// <summary>
        /// ドラフトで選択しているデッキ 
        /// </summary>
        public CandidateCardInfo CandidateCardInfo { get; private set; }

        /// <summary>
        /// プレイ部分で、自分の選択していたデッキ 
        /// </summary>
        public Deck TwoPickSelectedDeck { get; private set; }
        public bool IsTwoPickFinishBattle { get; private set; }
        /// <summary>
        /// 相手の現在の保持カード 
        /// </summary>
        public int OpponentCardCount { get; private set; }
        /// <summary>
        /// 混沌でのドラフトクラス 
        /// </summary>
        public CandidateChaos CandidateChaos { get; private set; }

        /// <summary>
        /// ドラフトで、相手が選んだデッキ 
        /// </summary>
        public Deck TwoPickDraftEnemyChoiceDeck { get; private set; }
        #endregion

        /// <summary>
        /// Returns the base result unchanged. When result_reason is non-zero it still returns OK
        /// with only ResultReason set, so callers must check ResultReason before using any other
        /// property.
        /// </summary>
        protected override int Parse()
        {
            var result = base.Parse();
            if (result != (int)Result.OK)
                return result;
            // Read before the early return, so ResultReason is set even when no other field is.
            ResultReason = ResponseData["data"]["result_reason"].ToInt();

            if (ResultReason != 0)
                return result;

            var jsonData = ResponseData["data"];
            // battle_id is optional, and BattleId stays null when it is absent.
            if (jsonData.TryGetValue("battle_id", out var battle_id_json))
            {
                BattleId = battle_id_json.ToString();
            }
            NodeURL = jsonData["node_server_url"].ToString();
            RoomID = jsonData["room_id"].ToString();
            DisplayRoomID = jsonData["display_room_id"].ToString();
            // Built from the whole data object. ParseTwoPick and ParseDeckList both read it, so it
            // must be set before either of them runs.
            BattleParameterInstance = BattleParameter.JsonToBattleParameter(jsonData);
            SkipSeqNumber = jsonData["seq"].ToInt();
            // The raw integer is cast straight to the enum with no range check.
            FirstTurnType = (RoomConnectController.FirstTurn)jsonData["turn_select"].ToInt();
            OwnerWin = jsonData["owner_win"].ToInt();
            GuestWin = jsonData["guest_win"].ToInt();
            IsEnableGuildInviteButton = jsonData["is_invitation_user"].ToBoolean();
            // Missing is_enabled_all_card means false.
            CanUseNonPossessionCard = jsonData.GetValueOrDefault("is_enabled_all_card", false);

            if (jsonData.Keys.Contains("tournament"))
            {
                ConventionInfo = new ConventionInfo(jsonData["tournament"]);
            }

            // GatheringInfo receives the whole data object, while ConventionInfo above receives
            // only the tournament sub-object.
            if (jsonData.Keys.Contains("gathering"))
            {
                GatheringInfo = new GatheringInfo(jsonData);
            }

            // IsOwner becomes true only when ownerId equals the local viewer id, and otherwise it
            // keeps its default of false.
            if (jsonData["ownerId"] != null)
            {
                var ownerId = jsonData["ownerId"].ToInt();
                IsOwner = ownerId == PlayerStaticData.UserViewerID;
            }

            // oppo_info takes precedence: when it is present, invite_info is ignored and
            // InviteData stays null. is_rematch is read only in this branch.
            if (jsonData["oppo_info"] != null)
            {
                IsEnableOpponentInfo = true;
                OpponentInfo = new PlayerData(jsonData["oppo_info"]);

                if (jsonData.Keys.Contains("is_rematch"))
                {
                    IsOwnerSelectRematch = (jsonData["is_rematch"].ToInt() == 1 ? true : false);
                }
            }
            else if(jsonData.Keys.Contains("invite_info"))
            {
                var inviteInfoJson = jsonData["invite_info"];
                InviteData = new PlayerData(inviteInfoJson);

                // Example: guild_id 5 and oppo_guild_id 5 give IsSameGuild true, but 0 and 0 give
                // false, because the local guild id must be positive.
                var guildId = jsonData["guild_id"].ToInt();
                var oppoGuildId = inviteInfoJson["oppo_guild_id"].ToInt();

                // 招待してもらった時に，ギルド同士かどうかを取得する
                InviteData.IsSameGuild = guildId > 0 && guildId == oppoGuildId;
                InviteData.IsFriend = inviteInfoJson["is_friend"].ToInt() == 1;
            }

            // Win-class history is parsed only when an opponent profile exists. Otherwise the
            // lists, raw maps and clear flag keep their defaults.
            if (jsonData.Keys.Contains("battle_result"))
            {
                var battleResultJson = jsonData["battle_result"];
                if (OpponentInfo != null)
                {
                    // The pairing is crossed. The own results map is read under the opponent's
                    // viewer id and the opponent's map under the local viewer id, and
                    // ConvertResultMap and GetResultMapCount below are called with the same
                    // pairing.
                    var ownerWinClassResultMap = OpenRoomInitilizeRoomBattle.GetResultMapRoomRecovery(battleResultJson, "my_battle_result", OpponentInfo.ViewerId);
                    var opponentWinRoomResultMap = OpenRoomInitilizeRoomBattle.GetResultMapRoomRecovery(battleResultJson, "opponent_battle_result", PlayerStaticData.UserViewerID);

                    SelfWinClassIdList = PlayerControllerForOwn.ConvertResultMap(ownerWinClassResultMap, OpponentInfo.ViewerId);
                    OpponentWinClassIdList = PlayerControllerForOwn.ConvertResultMap(opponentWinRoomResultMap, PlayerStaticData.UserViewerID);
                    SelfWinClassListRawData = ownerWinClassResultMap;
                    OpponentWinClassListRawData = opponentWinRoomResultMap;

                    var ownWinClassResultMapCount = GetResultMapCount(ownerWinClassResultMap, OpponentInfo.ViewerId);
                    var opponentWinClassResultMapCount = GetResultMapCount(opponentWinRoomResultMap, PlayerStaticData.UserViewerID);

                    // Example: 2 recorded results on the own side and 1 on the opponent's side
                    // make the flag true, while equal counts, including 0 and 0, make it false.
                    IsNeedClearOwnerWinClassHistory = !(ownWinClassResultMapCount == opponentWinClassResultMapCount);
                }
            }

            // Top-level is_friend, kept apart from InviteData.IsFriend, which comes from
            // invite_info.
            OpponentIsFriend = jsonData["is_friend"].ToInt() == 1;

            // Receives the full ResponseData rather than the data object.
            BaseRoomBattleEnterRoomTask.GetGuildResponse(
                ResponseData, out var opponentIsSameGuild, out var opponentIsJoinGuild, out var ownIsJoinGuild);

            OpponentIsJoinGuild = opponentIsJoinGuild;
            OpponentIsSameGuildMember = opponentIsSameGuild;
            OwnIsJoingGuild = ownIsJoinGuild;

            // Must stay after BattleParameterInstance is assigned, because ParseTwoPick reads its
            // battle type and format.
            ParseTwoPick();

            return result;
        }

        /// <summary>
        /// Returns 0 when the map is null or has no entry for the viewer id, so a missing side
        /// counts as zero results.
        /// </summary>
        private int GetResultMapCount(Dictionary<int, List<InitializeRoomBattle.Result>> resultMap, int viewerId)
        {
            if (resultMap != null && resultMap.TryGetValue(viewerId, out var resultIdList))
            {
                return resultIdList.Count;
            }

            return 0;
        }

        /// <summary>
        /// Does nothing unless the battle type is RoomTwoPick. Each draft field is set only when
        /// its key is present and otherwise keeps its default.
        /// </summary>
        void ParseTwoPick()
        {
            var data = ResponseData["data"];

            if (BattleParameterInstance.BattleType != NetworkDefine.ServerBattleType.RoomTwoPick) { return; }
            
            // class情報が来た時は、線の色的にもモード的にもドラフト。
            if (data.TryGetValue("class_info", out var classInfoJsonDatum))
            {
                // Only one of CandidateChaos and CandidateClass is filled, chosen by
                // TwoPickFormat.
                if (BattleParameterInstance.TwoPickFormat == TwoPickFormat.Chaos)
                {
                    CandidateChaos = new CandidateChaos(classInfoJsonDatum);
                }
                else
                {
                    CandidateClass = new CandidateClass(classInfoJsonDatum);
                }
            }

            if (data.Keys.Contains("candidate_card_list"))
            {
                CandidateCardInfo = new CandidateCardInfo(data["candidate_card_list"]);
            }

            if (data.Keys.Contains("deck_info"))
            {
                TwoPickSelectedDeck = new Deck(data["deck_info"]);
            }

            if (data.Keys.Contains("used_deck"))
            {
                IsTwoPickFinishBattle = data["used_deck"].ToInt() == 1;
            }

            if (data.Keys.Contains("opponent_card_count"))
            {
                OpponentCardCount = data["opponent_card_count"].ToInt();
            }

            if (data.Keys.Contains("self_deck_info"))
            {
                // A self_deck_info with an empty card id array leaves TwoPickDraftEnemyChoiceDeck
                // null.
                var deck = new Scripts.Network.Data.TableData.Arena.TwoPick.Deck(data["self_deck_info"]);
                if (deck.cardIds.Length != 0)
                {
                    TwoPickDraftEnemyChoiceDeck = deck;
                }
            }
        }

        /// <summary>
        /// Keys the decks by deck id. A repeated id makes Dictionary.Add throw ArgumentException.
        /// </summary>
        private static Dictionary<int, DeckData> ParseDeckList(LitJson.JsonData json, Format format)
        {
            Dictionary<int, DeckData> deckList = new Dictionary<int, DeckData>();
            for (int i = 0; i < json.Count; i++)
            {
                DeckData deck = new DeckData(format, DeckAttributeType.Invalid);
                deck.Initialize(json[i]);
                deckList.Add(deck.GetDeckID(), deck);
            }
            return deckList;
        }

        /// <summary>
        /// Must run after Parse. If selfDeck is absent it returns at once, and neither the opponent
        /// decks nor the ban decks are parsed.
        /// </summary>
        public void ParseDeckList(DisplayDeckListParamData displayDeckListParamData)
        {
            var data = ResponseData["data"];
            if (!data.Keys.Contains("selfDeck")) { return; }
            LitJson.JsonData deckObject = data["selfDeck"];
            if (deckObject != null)
            {
                if (deckObject.Count > 0)
                {
                    SelfDeckList = new List<DeckData>();
                    skippedSelfDeckEntries.Clear();

                    for (int i = 0; i < deckObject.Count; i++)
                    {
                        // Entries are read by the names deck1 to deckN, not by position, so N is
                        // the entry count.
                        string deckName = "deck" + (i + 1).ToString();
                        int deckId = deckObject[deckName]["deck_no"].ToInt();

                        // Looks in custom, then trial, then default decks, and the first match
                        // wins. A deck number found nowhere is logged and skipped, which shifts
                        // later positions in SelfDeckList.
                        if (displayDeckListParamData.GetDeckByAttribute(DeckAttributeType.CustomDeck, deckId) != null)
                        {
                            SelfDeckList.Add(displayDeckListParamData.GetDeckByAttribute(DeckAttributeType.CustomDeck, deckId));
                        }
                        else if (displayDeckListParamData.GetDeckByAttribute(DeckAttributeType.TrialDeck, deckId) != null)
                        {
                            SelfDeckList.Add(displayDeckListParamData.GetDeckByAttribute(DeckAttributeType.TrialDeck, deckId));
                        }
                        else if (displayDeckListParamData.GetDeckByAttribute(DeckAttributeType.DefaultDeck, deckId) != null)
                        {
                            SelfDeckList.Add(displayDeckListParamData.GetDeckByAttribute(DeckAttributeType.DefaultDeck, deckId));
                        }
                        else
                        {
                            Debug.LogError("未知のデッキ：" + deckId);
                            // Stores the 1-based entry number so ParseBanDeck can correct for the
                            // gap.
                            skippedSelfDeckEntries.Add(i + 1);
                        }
                    }
                }
            }

            // Opponent decks are built only from display fields. Each gets its 1-based entry
            // number as deck id, and it gets card ids only when card_id_array is present.
            if (data.Keys.Contains("oppoDeckList"))
            {
                LitJson.JsonData otherDeckObject = data["oppoDeckList"];
                if (otherDeckObject != null)
                {
                    if (otherDeckObject.Count > 0)
                    {
                        OpponentDeckList = new List<DeckData>();

                        for (int i = 0; i < otherDeckObject.Count; i++)
                        {
                            string deckName = "deck" + (i + 1).ToString();
                            LitJson.JsonData deckObj = otherDeckObject[deckName];
                            int classID = deckObj["class_id"].ToInt();
                            long sleeveID = deckObj["sleeve_id"].ToLong();
                            int skinId = deckObj["leader_skin_id"].ToInt();
                            // Uses the deck format from the recovered battle parameters.
                            DeckData deck = new DeckData(BattleParameterInstance.DeckFormat, DeckAttributeType.Invalid);
                            deck.SetDeckSleeveID(sleeveID);
                            deck.SetDeckClassID(classID);
                            deck.SetSkinId(skinId);
                            deck.SetDeckID(i + 1);

                            if (deckObj.Keys.Contains("card_id_array"))
                            {
                                deck.ParseCardIdList(deckObj);
                            }

                            OpponentDeckList.Add(deck);
                        }
                    }
                }
            }

            ParseBanDeck();
        }

        /// <summary>
        /// ban_deck's 1-based entry number selects OpponentBanDeck from OpponentDeckList, and
        /// oppo_ban_deck's selects SelfBanDeck from SelfDeckList. Both lists must already be
        /// filled.
        /// </summary>
        private void ParseBanDeck()
        {
            var data = ResponseData["data"];
            if (data.TryGetValue("ban_deck", out var json))
            {
                var entryNumber = json["entry_num"].ToInt();
                OpponentBanDeck = OpponentDeckList[entryNumber - 1];
            }

            if (data.TryGetValue("oppo_ban_deck", out var opponentJson))
            {
                var entryNumber = opponentJson["entry_num"].ToInt();
                if (!skippedSelfDeckEntries.Contains(entryNumber))
                {
                    // Example: entries 1 to 4 with entry 2 skipped leave entries 1, 3 and 4 at
                    // indices 0, 1 and 2. Entry 3 gives 3 - 1 - 1 = 1. If the banned entry is
                    // itself a skipped one, SelfBanDeck stays null.
                    SelfBanDeck = SelfDeckList[entryNumber - 1 - skippedSelfDeckEntries.FindAll(n => n < entryNumber).Count];
                }
            }
        }

        /// <summary>
        /// IsOfficialUser変数を扱うために作成
        /// </summary>
        public class PlayerData
        {
            #region members
            public int ViewerId { get; private set; }
            public string Name { get; private set; }
            public int Rank { get; private set; }
            public long EmblemId { get; private set; }
            public int DegreeId { get; private set; }
            public string CountryCode { get; private set; }

            public int HighFormatRank { get; private set; }

            public int BattlePoint { get; private set; }

            public bool IsOfficialUser { get; private set; }

            /// <summary>
            /// Not read from JSON. Parse sets it, and IsFriend, only on InviteData.
            /// </summary>
            public bool IsSameGuild { get; set; }

            public bool IsFriend { get; set; }

            public int NtHonourId { get; private set; }
            #endregion

            #region methods
            /// <summary>
            /// ViewerId comes from oppoId if present, otherwise from viewer_id, and stays 0 if both
            /// are absent.
            /// </summary>
            public PlayerData(LitJson.JsonData data)
            {
                this.Name = data["userName"].ToString();
                this.Rank = data["rank"].ToInt();
                this.HighFormatRank = data["max_rank"].ToInt();
                this.EmblemId = data["emblemId"].ToLong();
                this.DegreeId = data["degreeId"].ToInt();
                this.NtHonourId = data["honourId"].ToInt();
                this.CountryCode = data["country_code"].ToString();

                if (data.Keys.Contains("oppoId"))
                {
                    this.ViewerId = data["oppoId"].ToInt();
                }               
                else if (data.Keys.Contains("viewer_id"))
                {
                    this.ViewerId = data["viewer_id"].ToInt();
                }

                this.IsOfficialUser = data["isOfficial"].ToBoolean();
                this.BattlePoint = data["battlePoint"].ToInt();
            }
            #endregion
        }
    }
}
