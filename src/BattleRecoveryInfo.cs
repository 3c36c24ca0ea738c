/*
 * Builds a snapshot of an unfinished realtime battle from one JSON object, all in the constructor.
 * Every read goes through Has, so a missing or null key, or data that is not an object, gives 0,
 * 0L or "" instead of throwing. Flags arrive as integers and become true for any non-zero value.
 * The deck, opponent deck and play list are re-parsed from their JSON text with MiniJSON into
 * plain lists and dictionaries. Battle type, deck format, two-pick format, rule and open-deck flag
 * are bundled into one BattleParameter, and a tournament object marks the battle as a convention
 * room.
 */
using System.Collections.Generic;
using System.Linq;
using LitJson;
using Wizard;

/// <summary>
/// What the server keeps of a realtime battle left unfinished (battle/get_recovery_params): the
/// battle and its node, the sequence numbers reached, both players as they were matched, the
/// deck, and for a room battle the room and its rule.
/// </summary>
public class BattleRecoveryInfo
{
    public long battle_id;
    public string node_server_url;
    public int seed;
    public int field_id;
    /// <summary>The viewer id of the player who went first.</summary>
    public int first_turn;
    /// <summary>
    /// Stays an empty list, not null, when deck is missing, is not an array, or does not parse to a
    /// list.
    /// </summary>
    public List<object> deck;
    /// <summary>The opponent's deck, as the battle's start told it (each side makes both decks).</summary>
    public List<object> opponent_deck;
    public Format deck_format;
    /// <summary>The battle's messages so far, to play again.</summary>
    public Dictionary<string, object> play_list;

    public int viewer_id;
    public string name;
    public int chara_id;
    public int class_id;
    public long sleeve_id;
    public int rank;
    public int degree_id;
    public long emblem_id;
    public string country_code;
    public int ntHonour_id;

    public int opponent_viewer_id;
    public string opponent_name;
    public int opponent_chara_id;
    public int opponent_class_id;
    public long opponent_sleeve_id;
    public int opponent_rank;
    public int opponent_degree_id;
    public long opponent_emblem_id;
    public string opponent_country_code;
    public int opponent_ntHonour_id;
    public int opponent_battle_point;
    public bool is_opponent_master_rank;
    public int opponent_master_point;

    public bool is_owner;
    public bool _isConventionRoom;

    /// <summary>The last sequence numbers the node played and published for this player.</summary>
    public int Play_seq { get; private set; }
    public int Pub_seq { get; private set; }
    public bool IsMulliganEnd { get; private set; }
    public bool IsReceivedDeal { get; private set; }
    public int IdxChangeSeed { get; private set; }
    public bool IsOfficialUser { get; private set; }
    public bool IsOpponentOfficialUser { get; private set; }
    public int OpponentHighFormatRank { get; private set; }
    public int ChaosId { get; private set; }
    public int OpponentChaosId { get; private set; }
    public bool IsChaosSkinOverride { get; private set; }
    public string roomId { get; private set; }
    public bool IsGatheringRoom { get; private set; }
    public bool IsEnableGuildInviteButton { get; private set; }
    public BattleParameter BattleParameterInstance { get; private set; }
    public ConventionInfo ConventionInfo { get; private set; }

    public BattleRecoveryInfo(JsonData data)
    {
        battle_id = ReadLong(data, "battle_id");
        node_server_url = ReadString(data, "node_server_url");
        seed = ReadInt(data, "seed");
        field_id = ReadInt(data, "field_id");
        first_turn = ReadInt(data, "first_turn");
        deck = new List<object>();
        if (Has(data, "deck") && data["deck"].IsArray)
        {
            // The value is round-tripped through its JSON text so that MiniJSON yields plain lists
            // and dictionaries.
            deck = MiniJSON.Json.Deserialize(data["deck"].ToJson()) as List<object> ?? new List<object>();
        }
        // Unlike deck, opponent_deck is null when its key is missing, and it is not checked to be
        // an array, so a value that does not parse to a list also gives null.
        opponent_deck = Has(data, "opponent_deck") ? MiniJSON.Json.Deserialize(data["opponent_deck"].ToJson()) as List<object> : null;
        deck_format = (Format)ReadInt(data, "deck_format");
        // play_list is null when missing, or when its JSON is not an object.
        play_list = Has(data, "play_list") ? MiniJSON.Json.Deserialize(data["play_list"].ToJson()) as Dictionary<string, object> : null;

        viewer_id = ReadInt(data, "viewer_id");
        name = ReadString(data, "name");
        chara_id = ReadInt(data, "chara_id");
        class_id = ReadInt(data, "class_id");
        sleeve_id = ReadLong(data, "sleeve_id");
        rank = ReadInt(data, "rank");
        degree_id = ReadInt(data, "degree_id");
        emblem_id = ReadLong(data, "emblem_id");
        country_code = ReadString(data, "country_code");
        ntHonour_id = ReadInt(data, "ntHonour_id");

        opponent_viewer_id = ReadInt(data, "opponent_viewer_id");
        opponent_name = ReadString(data, "opponent_name");
        opponent_chara_id = ReadInt(data, "opponent_chara_id");
        opponent_class_id = ReadInt(data, "opponent_class_id");
        opponent_sleeve_id = ReadLong(data, "opponent_sleeve_id");
        opponent_rank = ReadInt(data, "opponent_rank");
        opponent_degree_id = ReadInt(data, "opponent_degree_id");
        opponent_emblem_id = ReadLong(data, "opponent_emblem_id");
        opponent_country_code = ReadString(data, "opponent_country_code");
        opponent_ntHonour_id = ReadInt(data, "opponent_ntHonour_id");
        opponent_battle_point = ReadInt(data, "opponent_battle_point");
        // Any non-zero integer counts as true; a missing key gives 0 and so false.
        is_opponent_master_rank = ReadInt(data, "is_opponent_master_rank") != 0;
        opponent_master_point = ReadInt(data, "opponent_master_point");

        is_owner = ReadInt(data, "is_owner") != 0;
        Play_seq = ReadInt(data, "play_seq");
        Pub_seq = ReadInt(data, "pub_seq");
        IsMulliganEnd = ReadInt(data, "is_mulligan_end") != 0;
        IsReceivedDeal = ReadInt(data, "is_received_deal") != 0;
        // A missing idx_change_seed gives -1 rather than ReadInt's 0, so a present 0 can be told
        // apart from an absent value.
        IdxChangeSeed = Has(data, "idx_change_seed") ? ReadInt(data, "idx_change_seed") : -1;
        IsOfficialUser = ReadInt(data, "is_official_user") != 0;
        IsOpponentOfficialUser = ReadInt(data, "is_opponent_official_user") != 0;
        OpponentHighFormatRank = ReadInt(data, "opponent_high_format_rank");
        ChaosId = ReadInt(data, "chaos_id");
        OpponentChaosId = ReadInt(data, "opponent_chaos_id");
        IsChaosSkinOverride = ReadInt(data, "is_chaos_skin_override") != 0;
        roomId = ReadString(data, "room_id");
        IsGatheringRoom = ReadInt(data, "is_gathering_room") != 0;
        IsEnableGuildInviteButton = ReadInt(data, "is_enable_guild_invite_button") != 0;
        // The enums are cast from raw integers, so a missing key gives each enum's 0 value; for
        // example, an absent battle_type becomes (ServerBattleType)0. deck_format is the value
        // already read above.
        BattleParameterInstance = new BattleParameter((NetworkDefine.ServerBattleType)ReadInt(data, "battle_type"), deck_format,
            (TwoPickFormat)ReadInt(data, "two_pick_format"), (Wizard.RoomMatch.RoomConnectController.BattleRule)ReadInt(data, "rule"),
            ReadInt(data, "is_open_deck") != 0);
        // ConventionInfo stays null and _isConventionRoom stays false unless tournament is a JSON
        // object.
        if (Has(data, "tournament") && data["tournament"].IsObject)
        {
            ConventionInfo = new ConventionInfo(data["tournament"]);
            _isConventionRoom = true;
        }
    }

    /// <summary>
    /// The single guard behind every read: null data, non-object data, an absent key and a JSON
    /// null all count as missing.
    /// </summary>
    private static bool Has(JsonData data, string key)
    {
        return data != null && data.IsObject && data.Keys.Contains(key) && data[key] != null;
    }

    private static string ReadString(JsonData data, string key)
    {
        // A present value of any kind is turned to text with ToString, so a number arrives as its
        // digits.
        return Has(data, key) ? data[key].ToString() : "";
    }

    private static int ReadInt(JsonData data, string key)
    {
        return Has(data, key) ? data[key].ToInt() : 0;
    }

    private static long ReadLong(JsonData data, string key)
    {
        // Battle, sleeve and emblem ids use ToLong, since they are declared long.
        return Has(data, key) ? data[key].ToLong() : 0L;
    }
}
