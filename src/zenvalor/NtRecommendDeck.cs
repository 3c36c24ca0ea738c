/*
 * Holds a plain recommended-deck record and static switches that decide whether recommended decks
 * may be offered in each battle type. The switches start fully permissive, with booleans true and
 * limits at int.MaxValue, until ParseOpenType overwrites them from a configuration JSON.
 * CanUseRecommend reads the current battle type, and for some types the format, stage or rank, and
 * compares it with the matching switch. GetRecommendTip picks the explanatory text by the same
 * battle type and format.
 */
using System;
using LitJson;
using Wizard;

namespace zenvalor
{
    public class NtRecommendDeck
    {
        public int class_chara_id;
        public int deck_no;
        public int deck_type;
        public long sleeve_id;
        public int leader_skin_id;
        public string deck_name;
        public int[] card_id_array;
        public bool is_complete_deck;
        public bool is_available_deck;
    }

    public class NtRecommendDeckOpenType
    {
        public static bool CanRecommend = true;                                // 开关
        public static int story_max_setion = int.MaxValue;                     // 故事模式可推荐章节
        public static int story_charpter = int.MaxValue;
        public static int practice_defficulty = int.MaxValue;                  // 练习模式可推荐难度
        public static bool open_room_recommend = true;                         // 开房间可推荐开关
        public static bool free_rotation_recommend = true;                     // 旋转自由可推荐开关
        public static bool free_unlimit_recommend = true;                      // 无限自由可推测开关
        public static int max_rank_rotation = int.MaxValue;                    // 旋转排位可推荐段位
        public static int max_rank_unlimit = int.MaxValue;                     // 无限排位可推荐段位
        public static bool quest_recommend = true;                             // 剧情可推荐开关

        private static JsonData extra_deck_conf = null;


        public static void ParseOpenType(JsonData conf)
        {
            extra_deck_conf = conf;
            // Every section and key must exist, since the LitJson indexer throws on a missing key.
            // The fields are set in order, so a throw partway leaves earlier ones updated and
            // later ones at their previous values. A switch is on only when its value compares
            // equal to "1".
            CanRecommend = (conf["all"]["switch"].Equals("1") ? true : false);
            story_max_setion = conf["story"]["max_setion"].ToInt();
            story_charpter = conf["story"]["max_charpter"].ToInt();
            practice_defficulty = conf["practice"]["difficulty"].ToInt();
            open_room_recommend = (conf["open_room"]["switch"].Equals("1") ? true : false);
            free_rotation_recommend = (conf["free_rotation"]["switch"].Equals("1") ? true : false);
            free_unlimit_recommend = (conf["free_unlimit"]["switch"].Equals("1") ? true : false);
            max_rank_rotation = conf["rank_rotation"]["max_rank"].ToInt();
            max_rank_unlimit = conf["rank_unlimit"]["max_rank"].ToInt();
            quest_recommend = (conf["quest"]["switch"].Equals("1") ? true : false);
        }

        public static bool CanUseRecommend()
        {
            if (!CanRecommend)
                return false;

            DataMgr.BattleType battletype = GameMgr.GetIns().GetDataMgr().m_BattleType;
            switch (battletype)
            {
                case DataMgr.BattleType.TwoPick:
                    return false;
                case DataMgr.BattleType.Story:
                    // Both limits are inclusive. With story_max_setion 3, sections 1 to 3 pass and
                    // section 4 fails; the chapter limit is checked the same way.
                    return (story_max_setion < AreaSelectUI._selectSectionId ||
                            story_charpter < AreaSelectUI._selectChapter) ? false : true;
                case DataMgr.BattleType.Practice:
                    {
                        // Practice started from the MyPage scene is always allowed, whatever the
                        // difficulty.
                        if (UIManager.GetInstance().IsCurrentScene(UIManager.ViewScene.MyPage))
                        {
                            return true;
                        }
                        int diff = GameMgr.GetIns().GetDataMgr().m_EnemyAIDifficulty;
                        // A difficulty at or below the limit passes, for example 2 against a limit
                        // of 3.
                        return (diff <= practice_defficulty);
                    }
                case DataMgr.BattleType.RoomBattle:
                case DataMgr.BattleType.RoomTwoPick:
                    return open_room_recommend;
                case DataMgr.BattleType.FreeBattle:
                    // Only Rotation uses its own switch; every other format falls to the unlimited
                    // switch.
                    switch (Wizard.Data.CurrentFormat)
                    {
                        case Format.Rotation: return free_rotation_recommend;
                        default: return free_unlimit_recommend;
                    }
                case DataMgr.BattleType.RankBattle:
                    {
                        Format format = Wizard.Data.CurrentFormat;
                        if (format == Format.Rotation)
                        {
                            // A rank equal to the limit still passes: with max_rank_rotation 10,
                            // rank 10 passes and 11 does not.
                            return (PlayerStaticData.UserRankCurrentFormat() <= max_rank_rotation) ? true : false;
                        }
                        else
                        {
                            return (PlayerStaticData.UserRankCurrentFormat() <= max_rank_unlimit) ? true : false;
                        }
                    }
                case DataMgr.BattleType.Quest:
                    return quest_recommend;
            }
            // Battle types without a case end here and get no recommendation; TwoPick is refused
            // explicitly above.
            return false;
        }

        public static string GetRecommendTip()
        {
            SystemText systemText = Wizard.Data.SystemText;
            switch (GameMgr.GetIns().GetDataMgr().m_BattleType)
            {
                case DataMgr.BattleType.Story:
                    return systemText.Get("Nt_CardList_007");
                case DataMgr.BattleType.Practice:
                    return systemText.Get("Nt_CardList_008");
                case DataMgr.BattleType.RoomBattle:
                case DataMgr.BattleType.RoomTwoPick:
                    return systemText.Get("Nt_CardList_009");
                case DataMgr.BattleType.FreeBattle:
                    switch (Wizard.Data.CurrentFormat)
                    {
                        case Format.Rotation: return systemText.Get("Nt_CardList_010");
                        default: return systemText.Get("Nt_CardList_011");
                    }
                case DataMgr.BattleType.RankBattle:
                    switch (Wizard.Data.CurrentFormat)
                    {
                        case Format.Rotation: return systemText.Get("Nt_CardList_012");
                        default: return systemText.Get("Nt_CardList_013");
                    }

            }
            // Types without a tip case, including Quest and TwoPick, fall through to this.
            return "";
        }
    }
}
