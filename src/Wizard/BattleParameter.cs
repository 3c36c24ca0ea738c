using LitJson;
using Wizard.RoomMatch;

namespace Wizard
{
    /// <summary>
    /// The rules of a room battle: the kind of battle, the deck format, the two-pick format and the
    /// match rule (how many wins, bans, open decks).
    /// </summary>
    public class BattleParameter
    {
        public NetworkDefine.ServerBattleType BattleType { get; set; }
        public Format DeckFormat { get; set; }
        public TwoPickFormat TwoPickFormat { get; set; }
        public RoomConnectController.BattleRule Rule { get; set; }
        public bool IsOpenDeckRoom { get; set; }

        public BattleParameter(NetworkDefine.ServerBattleType battleType, Format deckFormat, TwoPickFormat twoPickFormat, RoomConnectController.BattleRule rule, bool isOpenDeckRoom = false)
        {
            BattleType = battleType;
            DeckFormat = deckFormat;
            TwoPickFormat = twoPickFormat;
            Rule = rule;
            IsOpenDeckRoom = isOpenDeckRoom;
        }

        /// <summary>A two-pick battle, in the two-pick queue or in a room.</summary>
        public bool IsTwoPick
        {
            get { return BattleType == NetworkDefine.ServerBattleType.TwoPick || BattleType == NetworkDefine.ServerBattleType.RoomTwoPick; }
        }

        public bool IsSealed { get { return DeckFormat == Format.Sealed; } }

        /// <summary>The two-pick icon shows for a two-pick room whose format is set.</summary>
        public bool IsDisplayTwoPickIcon
        {
            get { return BattleType == NetworkDefine.ServerBattleType.RoomTwoPick && TwoPickFormat != TwoPickFormat.None; }
        }

        public void SetBattleParameter(BattleParameter other)
        {
            BattleType = other.BattleType;
            DeckFormat = other.DeckFormat;
            TwoPickFormat = other.TwoPickFormat;
            Rule = other.Rule;
            IsOpenDeckRoom = other.IsOpenDeckRoom;
        }

        /// <summary>
        /// Reads the room's rules from the server's data node. A missing key leaves the default:
        /// a free battle in the unlimited format with no two-pick format and no rule.
        /// </summary>
        public static BattleParameter JsonToBattleParameter(JsonData data)
        {
            var battleType = data.Keys.Contains("battle_type") ? (NetworkDefine.ServerBattleType)data["battle_type"].ToInt() : NetworkDefine.ServerBattleType.Free;
            var deckFormat = data.Keys.Contains("deck_format") ? Data.ParseApiFormat(data["deck_format"].ToInt()) : Format.Unlimited;
            var twoPickFormat = data.Keys.Contains("two_pick_type") ? (TwoPickFormat)data["two_pick_type"].ToInt() : TwoPickFormat.None;
            var rule = data.Keys.Contains("rule") ? (RoomConnectController.BattleRule)data["rule"].ToInt() : RoomConnectController.BattleRule.None;
            bool isOpenDeck = data.Keys.Contains("is_open_deck") && data["is_open_deck"].ToInt() == 1;
            return new BattleParameter(battleType, deckFormat, twoPickFormat, rule, isOpenDeck);
        }
    }
}
