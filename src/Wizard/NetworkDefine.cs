using Cute;

namespace Wizard
{
    /// <summary>
    /// Network definitions of the game: result codes, maintenance kinds and battle kinds of the
    /// server.
    /// </summary>
    public class NetworkDefine
    {
        /// <summary>result_code of data_headers.</summary>
        public enum ResultCode
        {
            SUCCESS = CuteNetworkDefine.ApiResultCode.OK,
        }

        /// <summary>
        /// Kinds of maintenance the server lists in its maintenance codes; each value is the code
        /// the server sends.
        /// </summary>
        public enum MAINTENANCE_TYPE
        {
            FREEBATTLE_ROTATION = 1,
            FREEBATTLE_UNLIMITED = 2,
            FREEBATTLE_PREROTATION = 3,
            RANKBATTLE_ROTATION = 4,
            RANKBATTLE_UNLIMITED = 5,
            ROOM_ALL_MAINTENANCE = 6,
            ROOM_BATTLE_MAINTENANCE = 7,
            ROOM_TWOPICK_MAINTENANCE = 8,
            ROOM_WATCHING_MAINTENANCE = 9,
            ROOM_ROTATION = 10,
            ROOM_UNLIMITED = 11,
            ROOM_PRE_ROTATION = 12,
            ROOM_FORMAT_HOF = 13,
            ROOM_FORMAT_WINDFALL = 14,
            ROOM_RULE_BO = 15,
            ROOM_RULE_TWO_PICK = 16,
            ROOM_RULE_TWO_PICK_BO = 17,
            ROOM_RULE_TWO_PICK_BACKDRAFT = 18,
            ROOM_RULE_TWO_PICK_CHAOS = 19,
            ROOM_RULE_TWO_PICK_QUBE = 20,
            ARENA_TWOPICK_MAINTENANCE = 21,
            COLOSSEUM = 22,
            GATHERING_ALL = 23,
            GATHERING_CREATE = 24,
            DECK_MAINTENANCE = 25,
            FRIEND_MAINTENANCE = 26,
            GUILD_MAINTENANCE = 27,
            GIFT_MAINTENANCE = 28,
            MISSION_MAINTENANCE = 29,
            BATTLE_PASS = 30,
            SHOP_CARDPACK_MAINTENANCE = 31,
            SHOP_BUILDDECK_MAINTENANCE = 32,
            SHOP_ITEM_MAINTENANCE = 33,
            SHOP_SKIN_MAINTENANCE = 34,
            SHOP_SLEEVE_MAINTENANCE = 35,
            PAYMENT_MAINTENANCE_DMM = 36,
            SPOTCARD_EXCHANGE = 37,
            // Each rule of a room battle
            ROOM_RULE_BO1 = 38,
            ROOM_RULE_BO3 = 39,
            ROOM_RULE_BO5 = 40,
            ROOM_RULE_BO3_BAN1 = 41,
            ROOM_RULE_BO5_BAN1 = 42,
            ROOM_RULE_TWO_PICK_BO3 = 43,
            ROOM_RULE_TWO_PICK_BO5 = 44,
        }

        /// <summary>Battle kinds of the room and matching servers.</summary>
        public enum ServerBattleType
        {
            Free = 1,
            TwoPick = 2,
            OpenRoom = 3,
            RoomTwoPick = 4,
            Gathering = 5,
            OfflineEvent = 6,
        }

        /// <summary>
        /// Result codes whose dialog only closes: the screen stays as it is. These are the codes of
        /// a task's own business errors (10000 and above), as opposed to system errors.
        /// </summary>
        public static bool IsCloseOnlyDialogError(int resultCode)
        {
            return resultCode >= 10000 && resultCode != (int)CuteNetworkDefine.ApiResultCode.CHANGE_BANSHU_SESSION;
        }
    }
}
