using LitJson;
using Wizard;

/// <summary>
/// A convention (a tournament of room battles) as the server describes it: its id and name, how
/// far it has got, until when decks are entered, and the rule of its battles.
/// </summary>
public class ConventionInfo
{
    public enum ConventionStatus
    {
        None = 0,
        DeckEntry = 1,
        GameStart = 2,
        End = 3,
    }

    public string Id { get; private set; }
    public string Name { get; private set; }
    public ConventionStatus Status { get; private set; }
    /// <summary>When deck entry closes, as the server writes it.</summary>
    public string DeckEntryLimitText { get; private set; }
    /// <summary>Whether the players of a battle may choose who goes first.</summary>
    public bool IsSelectableTurn { get; private set; }
    public BattleParameter BattleParameterInstance { get; private set; }

    public ConventionInfo(JsonData data)
    {
        Id = ReadString(data, "id");
        Name = ReadString(data, "name");
        Status = (ConventionStatus)ReadInt(data, "status");
        DeckEntryLimitText = ReadString(data, "deck_entry_end_time");
        IsSelectableTurn = ReadInt(data, "is_selectable_turn") != 0;
        BattleParameterInstance = new BattleParameter(NetworkDefine.ServerBattleType.OpenRoom,
            (Format)ReadInt(data, "format"), (TwoPickFormat)ReadInt(data, "two_pick_format"),
            (Wizard.RoomMatch.RoomConnectController.BattleRule)ReadInt(data, "rule"), ReadInt(data, "is_open_deck") != 0);
    }

    private static string ReadString(JsonData data, string key)
    {
        return data != null && data.IsObject && data.Keys.Contains(key) && data[key] != null ? data[key].ToString() : "";
    }

    private static int ReadInt(JsonData data, string key)
    {
        return data != null && data.IsObject && data.Keys.Contains(key) && data[key] != null ? data[key].ToInt() : 0;
    }
}
