/*
 * Holds the two players' info dictionaries and decks for a network battle and reads typed fields
 * from them with fallbacks. SetSelfInfo and SetOpponentInfo replace one side's dictionary; if it
 * holds a deck list, they rebuild that side's deck, numbering each card by its position. For a
 * watched battle, the opening hands go into _selfFirstCards and _oppoFirstCards, and
 * ReplaceFirstCardData then writes them into the decks, so the decks must be set first. The
 * getters never throw on missing or malformed fields; they give -1, 0 or an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// What the realtime server told about the two players of a network battle (Matched and
/// BattleStart): who they are, their class, character, sleeve and deck, and who goes first.
/// </summary>
public class NetworkUserInfoData
{
    /// <summary>
    /// Never null: a null info is replaced by an empty dictionary, so every getter falls back.
    /// </summary>
    private Dictionary<string, object> _selfInfo = new Dictionary<string, object>();
    private Dictionary<string, object> _oppoInfo = new Dictionary<string, object>();
    /// <summary>
    /// GetSelfDeck and GetOpponentDeck return these same lists, so anyone holding them sees the
    /// changes ReplaceFirstCardData makes; SetSelfDeck and SetOppoDeck swap in new lists instead.
    /// </summary>
    private List<CardDataModel> _selfDeck = new List<CardDataModel>();
    private List<CardDataModel> _oppoDeck = new List<CardDataModel>();

    /// <summary>The opening hands of a watched battle, from its Deal.</summary>
    public List<CardDataModel> _selfFirstCards;
    /// <summary>
    /// Null until assigned; a null hand leaves that side's deck untouched.
    /// </summary>
    public List<CardDataModel> _oppoFirstCards;

    /// <summary>0 when this side goes first, 1 when the opponent does.</summary>
    public int TurnState { get; set; }

    public Dictionary<string, object> SelfBattleStartInfo { get; set; }
    public Dictionary<string, object> OppoBattleStartInfo { get; set; }

    /// <summary>
    /// Both setters overwrite this, so the later call decides: SetSelfInfo(info, true) followed by
    /// SetOpponentInfo(info) leaves it false.
    /// </summary>
    public bool IsRoom { get; private set; }

    public void SetSelfInfo(Dictionary<string, object> info, bool isRoom = false)
    {
        IsRoom = isRoom;
        _selfInfo = info ?? new Dictionary<string, object>();
        object deck;
        // Without a deck list the previous deck is kept, not cleared.
        if (_selfInfo.TryGetValue("deck", out deck) && deck is IEnumerable<object>)
        {
            SetSelfDeck((IEnumerable<object>)deck);
        }
    }

    public void SetOpponentInfo(Dictionary<string, object> info, bool isRoom = false)
    {
        IsRoom = isRoom;
        _oppoInfo = info ?? new Dictionary<string, object>();
        object deck;
        if (_oppoInfo.TryGetValue("deck", out deck) && deck is IEnumerable<object>)
        {
            SetOppoDeck((IEnumerable<object>)deck);
        }
    }

    public void SetSelfDeck(IEnumerable<object> deck)
    {
        _selfDeck = ToCards(deck);
    }

    public void SetOppoDeck(IEnumerable<object> deck)
    {
        _oppoDeck = ToCards(deck);
    }

    public List<CardDataModel> GetSelfDeck()
    {
        return _selfDeck;
    }

    public List<CardDataModel> GetOpponentDeck()
    {
        return _oppoDeck;
    }

    /// <summary>Puts the opening hands of a watched battle over the first cards of each deck.</summary>
    public void ReplaceFirstCardData()
    {
        ReplaceFirstCards(_selfDeck, _selfFirstCards);
        ReplaceFirstCards(_oppoDeck, _oppoFirstCards);
    }

    private static void ReplaceFirstCards(List<CardDataModel> deck, List<CardDataModel> firstCards)
    {
        if (firstCards == null)
        {
            return;
        }
        foreach (CardDataModel card in firstCards)
        {
            // Cards are matched by Index, not by position: a first card with Index 2 rewrites the
            // CardId of the deck card with Index 2, and a card with no match is appended.
            CardDataModel same = deck.FirstOrDefault(c => c.Index == card.Index);
            if (same != null)
            {
                same.CardId = card.CardId;
            }
            else
            {
                deck.Add(new CardDataModel(card.CardId, card.Index));
            }
        }
    }

    private static List<CardDataModel> ToCards(IEnumerable<object> deck)
    {
        List<CardDataModel> cards = new List<CardDataModel>();
        if (deck == null)
        {
            return cards;
        }
        // Index is the position in the server list, counting from 0; a null list gives an empty
        // deck.
        int index = 0;
        foreach (object entry in deck)
        {
            cards.Add(CardDataModel.Parse(entry, index));
            index++;
        }
        return cards;
    }

    public int GetSelfViewerId() { return GetInt(_selfInfo, "viewerId", 0); }
    public int GetOpponentUserID() { return GetInt(_oppoInfo, "viewerId", 0); }
    public string GetSelfName() { return GetString(_selfInfo, "name"); }
    public string GetOpponentName() { return GetString(_oppoInfo, "name"); }
    /// <summary>
    /// Class, chara and chaos ids fall back to -1; viewer ids and the other numbers fall back to 0,
    /// and names to an empty string.
    /// </summary>
    public int GetSelfClassId() { return GetInt(_selfInfo, "classId", -1); }
    public int GetOpponentClassId() { return GetInt(_oppoInfo, "classId", -1); }
    public int GetSelfCharaId() { return GetInt(_selfInfo, "charaId", -1); }
    public int GetOpponentCharaId() { return GetInt(_oppoInfo, "charaId", -1); }
    public long GetSelfSleeveId() { return GetLong(_selfInfo, "sleeveId", 0); }
    public long GetOpponentSleeveId() { return GetLong(_oppoInfo, "sleeveId", 0); }
    public int GetSelfEmblemId() { return GetInt(_selfInfo, "emblemId", 0); }
    public int GetOpponentEmblemId() { return GetInt(_oppoInfo, "emblemId", 0); }
    public int GetSelfDegreeId() { return GetInt(_selfInfo, "degreeId", 0); }
    public int GetOpponentDegreeId() { return GetInt(_oppoInfo, "degreeId", 0); }
    public int GetSelfRank() { return GetInt(_selfInfo, "rank", 0); }
    public int GetOpponentRank() { return GetInt(_oppoInfo, "rank", 0); }
    public int GetSelfCountryCode() { return GetInt(_selfInfo, "countryCode", 0); }
    public int GetOpponentCountryCode() { return GetInt(_oppoInfo, "countryCode", 0); }
    public int GetSelfBattlePoint() { return GetInt(_selfInfo, "battlePoint", 0); }
    public int GetOpponentBattlePoint() { return GetInt(_oppoInfo, "battlePoint", 0); }
    public int GetOpponentMasterPoint() { return GetInt(_oppoInfo, "masterPoint", 0); }
    /// <summary>
    /// Flags are true for any nonzero integer and false when missing or unparsable.
    /// </summary>
    public bool GetOpponentIsMasterRank() { return GetInt(_oppoInfo, "isMasterRank", 0) != 0; }
    public int GetSelfChaosId() { return GetInt(_selfInfo, "chaosId", -1); }
    public int GetOpponentChaosId() { return GetInt(_oppoInfo, "chaosId", -1); }
    public bool GetOpponentChaosOverrideSkin() { return GetInt(_oppoInfo, "chaosOverrideSkin", 0) != 0; }
    public bool GetSelfIsOfficialUser() { return GetInt(_selfInfo, "isOfficialUser", 0) != 0; }
    public bool GetOpponentIsOfficialUser() { return GetInt(_oppoInfo, "isOfficialUser", 0) != 0; }
    public int GetSelfNtHonourId() { return GetInt(_selfInfo, "honourId", 0); }
    public int GetOpponentNtHonourId() { return GetInt(_oppoInfo, "honourId", 0); }

    /// <summary>The battle field both sides load; the server puts it in the self info.</summary>
    public int GetFieldId() { return GetInt(_selfInfo, "fieldId", GetInt(_oppoInfo, "fieldId", 0)); }

    /// <summary>The shared seed of the battle's randomness; both sides get the same one.</summary>
    public int GetRandomSeed() { return GetInt(_selfInfo, "seed", GetInt(_oppoInfo, "seed", 0)); }

    private static int GetInt(Dictionary<string, object> info, string key, int fallback)
    {
        object value;
        if (info == null || !info.TryGetValue(key, out value) || value == null)
        {
            return fallback;
        }
        int result;
        // Parses the value's text, so 5 and "5" give 5, while 5.5 or a boolean true, whose text is
        // True, give the fallback.
        return int.TryParse(value.ToString(), out result) ? result : fallback;
    }

    private static long GetLong(Dictionary<string, object> info, string key, long fallback)
    {
        object value;
        if (info == null || !info.TryGetValue(key, out value) || value == null)
        {
            return fallback;
        }
        long result;
        // Same as GetInt but into a long, used here for the sleeve ids.
        return long.TryParse(value.ToString(), out result) ? result : fallback;
    }

    private static string GetString(Dictionary<string, object> info, string key)
    {
        object value;
        // Non-string values come back as their ToString text; a missing or null value gives an
        // empty string.
        return info != null && info.TryGetValue(key, out value) && value != null ? value.ToString() : "";
    }
}
