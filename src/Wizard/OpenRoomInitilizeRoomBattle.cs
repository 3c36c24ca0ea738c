/*
 * Initialises a room battle and reads its state back. The constructor picks the event, gathering
 * or open room endpoint from the room controller, and SetParameter supplies the room id. Parse
 * reads both players' per-class results, the battle id, the tweet dialog and used deck flags, and
 * the tournament settled flag. During an OC fast competition it also reads deck recovery data.
 * Parse returns the base result code unchanged. Public static helpers turn a result map section
 * into lists keyed by viewer id.
 */
using LitJson;
using System;
using System.Collections.Generic;
using System.Linq;
using Wizard.RoomMatch;

namespace Wizard
{
    public class OpenRoomInitilizeRoomBattle : BaseTask
    {
        public class OpenRoomInitializeRoomBattleTaskParam : BaseParam
        {
            public string room_id;
        }

        /// <summary>
        /// Set only when the response has is_settled, where 1 means true; otherwise it keeps its
        /// previous value.
        /// </summary>
        public bool IsTournamentSettled { get; private set; }
        public Dictionary<int, List<InitializeRoomBattle.Result>> ResultMapPlayer { get; private set; }
        public Dictionary<int, List<InitializeRoomBattle.Result>> ResultMapEnemy { get; private set; }
        public string BattleID { get; private set; }

        /// <summary>
        /// Keys read from each element of a result list.
        /// </summary>
        private const string CLASS_ID_KEY = "class_id";
        private const string RESULT_KEY = "battle_result";

        /// <summary>
        /// Convention takes priority over gathering; a room that is neither uses the open room
        /// endpoint.
        /// </summary>
        public OpenRoomInitilizeRoomBattle(RoomConnectController roomConnectController)
            : base()
        {
            if (roomConnectController.IsConvention)
            {
                type = ApiType.Type.EventRoomInitializeRoomBattle;
            }
            else if (roomConnectController.IsGathering)
            {
                type = ApiType.Type.GatheringRoomInitializeRoomBattle;
            }
            else
            {
                type = ApiType.Type.OpenRoomInitializeRoomBattle;
            }
        }

        public void SetParameter(string room_id)
        {
            OpenRoomInitializeRoomBattleTaskParam paramData = new OpenRoomInitializeRoomBattleTaskParam();
            paramData.room_id = room_id;
            Params = paramData;
        }

        protected override int Parse()
        {
            int err = base.Parse();

            // Parsing goes on whatever err is: the data section is read whenever present, and a
            // missing or non-object data section just returns err.
            if (!ResponseData.Keys.Contains("data"))
            {
                return err;
            }

            JsonData data = ResponseData["data"];

            if (!data.IsObject)
            {
                return err;
            }

            // An InvalidOperationException from any lookup stops the remaining reads without an
            // error; anything assigned before the failing line stays assigned.
            try
            {
                ResultMapPlayer = GetResultMap(data, "my_battle_result");
                ResultMapEnemy = GetResultMap(data, "opponent_battle_result");

                // battle_id is optional; without it BattleID keeps its previous value.
                JsonData battleId = null;
                if (data.TryGetValue("battle_id", out battleId))
                    BattleID = battleId.ToString();

                // Writes into shared room battle state, so these values outlive this task. Each
                // flag is true only when its key exists with value 1, and a missing banner becomes
                // an empty string.
                var lotteryData = Data.InitializeRoomBattle.LotteyDataInRoom;
                lotteryData.IsShowTweetDialog = data.Keys.Contains("show_tweet_dialog") && data["show_tweet_dialog"].ToInt() == 1;
                lotteryData.BannerNameOnTweetDialog = data.Keys.Contains("campaign_banner") ? data["campaign_banner"].ToString() : string.Empty;
                Data.InitializeRoomBattle.IsUsedDeck = data.Keys.Contains("used_deck") && data["used_deck"].ToInt() == 1;

                JsonData isSettled = null;
                if (data.TryGetValue("is_settled", out isSettled))
                {
                    IsTournamentSettled = isSettled.ToInt() == 1 ? true : false;
                }

                //OC速攻JP多链接重连断线处理
                OCFastCompetitionManager ocFastCompetitionManager =
                    OCFastCompetitionManager.GetInstance();
                // Only inside an OC fast competition: a my_deck_list array marks the player's deck
                // as already chosen. An opponent_deck_list array is handed to the manager, and a
                // missing one clears the stored opponent list.
                if (ocFastCompetitionManager != null && ocFastCompetitionManager.IsInOCFastCompetition())
                {
                    if (data.Keys.Contains("my_deck_list") && data["my_deck_list"].IsArray)
                    {
                        ocFastCompetitionManager.RecoverJpRoomIsOwnSelectDeck = true;
                    }
                    else
                    {
                        ocFastCompetitionManager.RecoverJpRoomIsOwnSelectDeck = false;
                    }
                    if (data.Keys.Contains("opponent_deck_list") && data["opponent_deck_list"].IsArray)
                    {
                        ocFastCompetitionManager.SetRecoverOpponentDeckList(
                            data["opponent_deck_list"]);
                    }
                    else
                    {
                        ocFastCompetitionManager.RecoverJpRoomOpponentDeckList.Clear();
                    }
                }


            }
            catch (InvalidOperationException)
            {
                // JSONが取れなかった場合は何もやらない
            }

            return err; // エラーチェック処理が異常だと後々までバグるので、ここでは気にしないで通す
        }

        /// <summary>
        /// Turns an object keyed by player id strings into a dictionary keyed by the parsed int
        /// ids, so a key "101" becomes entry 101. A missing or empty section returns an empty
        /// dictionary. A key that is not a valid int makes int.Parse throw.
        /// </summary>
        public static Dictionary<int, List<InitializeRoomBattle.Result>> GetResultMap(JsonData data, string parentKey)
        {
            if (!data.Keys.Contains(parentKey))
            {
                return new Dictionary<int, List<InitializeRoomBattle.Result>>(); // NOTE : エラー処理ではないので nullを返却せず、ダミーを返却する
            }

            var resultMapData = data[parentKey];

            if (resultMapData.Count == 0)
            {
                return new Dictionary<int, List<InitializeRoomBattle.Result>>();
            }

            Dictionary<int, List<InitializeRoomBattle.Result>> dic = new Dictionary<int, List<InitializeRoomBattle.Result>>(resultMapData.Count);

            foreach (string playerId in resultMapData.Keys as IEnumerable<string>)
            {
                int viewerId = int.Parse(playerId);

                dic[viewerId] = GetResultList(resultMapData[playerId]);
            }

            return dic;
        }

        /// <summary>
        /// Returns exactly one entry keyed by the given viewerId: that viewer's results if the
        /// section holds them, otherwise an empty list, so callers can index the viewer directly.
        /// </summary>
        public static Dictionary<int, List<InitializeRoomBattle.Result>> GetResultMapRoomRecovery(
            JsonData data, string parentKey, int viewerId)
        {
            var ret = new Dictionary<int, List<InitializeRoomBattle.Result>>();
            if (!data.Keys.Contains(parentKey) || data[parentKey].Count == 0)
            {
                ret[viewerId] = new List<InitializeRoomBattle.Result>();
                return ret;
            }

            var viewerIdStr = viewerId.ToString();
            var resultMapData = data[parentKey];
            if (!resultMapData.Keys.Contains(viewerIdStr))
            {
                ret[viewerId] = new List<InitializeRoomBattle.Result>();
                return ret;
            }

            ret[viewerId] = GetResultList(resultMapData[viewerIdStr]);
            return ret;
        }

        /// <summary>
        /// Returns exactly one entry under key 0, holding the results of the first player key in
        /// the section, or an empty list when the section is missing or empty.
        /// </summary>
        public static Dictionary<int, List<InitializeRoomBattle.Result>> GetResultMapRoomRecoveryUnknownViewerId(
            JsonData data, string parentKey)
        {
            var ret = new Dictionary<int, List<InitializeRoomBattle.Result>>();
            if (!data.Keys.Contains(parentKey) || data[parentKey].Count == 0)
            {
                ret[0] = new List<InitializeRoomBattle.Result>();
                return ret;
            }

            var resultMapData = data[parentKey];
            var viewerIdStr = resultMapData.Keys.First();
            if (!resultMapData.Keys.Contains(viewerIdStr))
            {
                ret[0] = new List<InitializeRoomBattle.Result>();
                return ret;
            }

            ret[0] = GetResultList(resultMapData[viewerIdStr]);
            return ret;
        }

        /// <summary>
        /// Each element becomes a Result of its class_id and its battle_result cast to
        /// EventBattleResult, kept in array order.
        /// </summary>
        private static List<InitializeRoomBattle.Result> GetResultList(JsonData resultListData)
        {
            var resultList = new List<InitializeRoomBattle.Result>(resultListData.Count);
            foreach (JsonData result in resultListData)
            {
                resultList.Add(new InitializeRoomBattle.Result(result[CLASS_ID_KEY].ToInt(), (EventBattleResult)result[RESULT_KEY].ToInt()));
            }

            return resultList;
        }
    }
}
