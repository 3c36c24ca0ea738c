/*
 * Reads one recorded battle from a JsonData object into fields, for a replay to run from. Every
 * value goes through Has, so a missing key or a null value yields 0, an empty string or an empty
 * list instead of throwing. Numbers sent as flags become bools by being non-zero. The play list
 * and both decks are turned from LitJson nodes into plain dictionaries and lists through MiniJSON.
 * The back scene is not part of the JSON; it stays at its default until SetReplayEndBackScene is
 * called.
 */
using System.Collections.Generic;
using LitJson;
using Wizard;

/// <summary>
/// A recorded battle to replay (replay/detail): both players as they were, their decks, the
/// seed, the field and who went first, the messages of the battle (play_list), and where to go
/// back to when the replay ends.
/// </summary>
public class ReplayDetailInfo
{
    public long battle_id;
    public int seed;
    public int field_id;
    /// <summary>The viewer id of the player who went first.</summary>
    public int first_turn;
    public bool is_win;
    public bool is_two_pick;
    /// <summary>
    /// Read from the "battle_type" key, the one public field whose name differs from its key.
    /// </summary>
    public int _battleType;
    /// <summary>The deck format as the API numbers it.</summary>
    public int deck_format;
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
    public int battle_point;
    public int ntHonour_id;
    public List<object> deck;

    public int opponent_viewer_id;
    public string opponent_name;
    public int opponent_chara_id;
    public int opponent_class_id;
    public long opponent_sleeve_id;
    public int opponent_rank;
    public int opponent_degree_id;
    public long opponent_emblem_id;
    public string opponent_country_code;
    public int opponent_battle_point;
    public int opponent_ntHonour_id;
    public List<object> opponent_deck;

    /// <summary>
    /// Set only by the constructor; absent keys leave the flags false and the ids 0.
    /// </summary>
    public bool IsOfficialUser { get; private set; }
    public bool IsOpponentOfficialUser { get; private set; }
    public int ChaosId { get; private set; }
    public int OpponentChaosId { get; private set; }
    public bool IsChaosSkinOverride { get; private set; }
    public int IdxChangeSeed { get; private set; }
    public int OppoIdxChangeSeed { get; private set; }

    /// <summary>The screen the replay returns to when it ends.</summary>
    public UIManager.ViewScene ReplayEndBackScene { get; private set; }
    public UIManager.ChangeViewSceneParam ReplayEndBackSceneParam { get; private set; }

    public ReplayDetailInfo(JsonData data)
    {
        battle_id = ReadLong(data, "battle_id");
        seed = ReadInt(data, "seed");
        field_id = ReadInt(data, "field_id");
        first_turn = ReadInt(data, "first_turn");
        // Any non-zero number means true; an absent key reads 0 and so gives false.
        is_win = ReadInt(data, "is_win") != 0;
        is_two_pick = ReadInt(data, "is_two_pick") != 0;
        _battleType = ReadInt(data, "battle_type");
        deck_format = ReadInt(data, "deck_format");
        // The LitJson node is written back to JSON text and parsed by MiniJSON; a value that is
        // not a JSON object fails the cast and gives null.
        play_list = Has(data, "play_list") ? MiniJSON.Json.Deserialize(data["play_list"].ToJson()) as Dictionary<string, object> : null;
        // Either way, play_list is never null once the constructor ends.
        play_list = play_list ?? new Dictionary<string, object>();

        viewer_id = ReadInt(data, "viewer_id");
        name = ReadString(data, "name");
        chara_id = ReadInt(data, "chara_id");
        class_id = ReadInt(data, "class_id");
        sleeve_id = ReadLong(data, "sleeve_id");
        rank = ReadInt(data, "rank");
        degree_id = ReadInt(data, "degree_id");
        emblem_id = ReadLong(data, "emblem_id");
        country_code = ReadString(data, "country_code");
        battle_point = ReadInt(data, "battle_point");
        ntHonour_id = ReadInt(data, "ntHonour_id");
        deck = ReadList(data, "deck");

        opponent_viewer_id = ReadInt(data, "opponent_viewer_id");
        opponent_name = ReadString(data, "opponent_name");
        opponent_chara_id = ReadInt(data, "opponent_chara_id");
        opponent_class_id = ReadInt(data, "opponent_class_id");
        opponent_sleeve_id = ReadLong(data, "opponent_sleeve_id");
        opponent_rank = ReadInt(data, "opponent_rank");
        opponent_degree_id = ReadInt(data, "opponent_degree_id");
        opponent_emblem_id = ReadLong(data, "opponent_emblem_id");
        opponent_country_code = ReadString(data, "opponent_country_code");
        opponent_battle_point = ReadInt(data, "opponent_battle_point");
        opponent_ntHonour_id = ReadInt(data, "opponent_ntHonour_id");
        opponent_deck = ReadList(data, "opponent_deck");

        IsOfficialUser = ReadInt(data, "is_official_user") != 0;
        IsOpponentOfficialUser = ReadInt(data, "is_opponent_official_user") != 0;
        ChaosId = ReadInt(data, "chaos_id");
        OpponentChaosId = ReadInt(data, "opponent_chaos_id");
        IsChaosSkinOverride = ReadInt(data, "is_chaos_skin_override") != 0;
        // -1 marks a seed that was not sent, because ReadInt alone would give 0 and a sent 0 could
        // not be told apart from it.
        IdxChangeSeed = Has(data, "idx_change_seed") ? ReadInt(data, "idx_change_seed") : -1;
        OppoIdxChangeSeed = Has(data, "opponent_idx_change_seed") ? ReadInt(data, "opponent_idx_change_seed") : -1;
    }

    /// <summary>
    /// The only setter of the two back-scene properties; the caller sets them after construction.
    /// </summary>
    public void SetReplayEndBackScene(UIManager.ViewScene backScene, UIManager.ChangeViewSceneParam backSceneParam)
    {
        ReplayEndBackScene = backScene;
        ReplayEndBackSceneParam = backSceneParam;
    }

    private static bool Has(JsonData data, string key)
    {
        // False for null data, for data that is not an object (an array, say), for a missing key,
        // or for a key whose value is null; every reader below relies on this check.
        return data != null && data.IsObject && data.Keys.Contains(key) && data[key] != null;
    }

    private static string ReadString(JsonData data, string key)
    {
        // A missing key gives an empty string, never null.
        return Has(data, key) ? data[key].ToString() : "";
    }

    private static int ReadInt(JsonData data, string key)
    {
        return Has(data, key) ? data[key].ToInt() : 0;
    }

    private static long ReadLong(JsonData data, string key)
    {
        return Has(data, key) ? data[key].ToLong() : 0L;
    }

    private static List<object> ReadList(JsonData data, string key)
    {
        // A value that is not a JSON array fails the cast; the empty list that replaces it keeps
        // deck and opponent_deck non-null.
        List<object> list = Has(data, key) ? MiniJSON.Json.Deserialize(data[key].ToJson()) as List<object> : null;
        return list ?? new List<object>();
    }
}
