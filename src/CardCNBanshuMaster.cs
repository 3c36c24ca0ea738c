using System.Collections.Generic;
using Cute;
using UnityEngine;

/// <summary>
/// The regional versions of card art: for a card, the card whose art is shown instead and where
/// the evolved art sits on the card (tiling and offset). The table is read from the master
/// "zenvalor/card_cn_banshu" (card id, shown card id, tiling x, tiling y, offset x, offset y)
/// when the regional art is in use; a card not in it keeps its own art.
/// </summary>
public class CardCNBanshuMaster
{
    private const string MASTER_NAME = "zenvalor/card_cn_banshu";

    private class Entry
    {
        public int CardId;
        public Vector2 Tilling;
        public Vector2 Offset;
    }

    private static CardCNBanshuMaster _instance;
    private readonly Dictionary<int, Entry> _entries = new Dictionary<int, Entry>();

    public static CardCNBanshuMaster GetInstance()
    {
        if (_instance == null)
        {
            _instance = new CardCNBanshuMaster();
            if (Certification.IsBanshuFlag)
            {
                _instance.Load();
            }
        }
        return _instance;
    }

    private void Load()
    {
        var path = Toolbox.ResourcesManager.GetAssetTypePath(MASTER_NAME, ResourcesManager.AssetLoadPathType.Master);
        var csv = Toolbox.ResourcesManager.LoadObject(path, true) as TextAsset;
        if (csv == null)
        {
            return;
        }
        foreach (var row in Utility.ConvertCSV_Array(csv.ToString(), true))
        {
            int cardId;
            if (row.Length < 2 || !int.TryParse(row[0], out cardId))
            {
                continue;
            }
            var entry = new Entry { CardId = int.Parse(row[1]), Tilling = Vector2.one, Offset = Vector2.zero };
            if (row.Length >= 6)
            {
                entry.Tilling = new Vector2(float.Parse(row[2]), float.Parse(row[3]));
                entry.Offset = new Vector2(float.Parse(row[4]), float.Parse(row[5]));
            }
            _entries[cardId] = entry;
        }
    }

    /// <summary>The card whose art is shown for the card.</summary>
    public int GetCardCNBanshuIdFromId(int cardId)
    {
        Entry entry;
        return _entries.TryGetValue(cardId, out entry) ? entry.CardId : cardId;
    }

    public Vector2 GetCardCNBanshuTilling(int cardId, Vector2 defaultTilling)
    {
        Entry entry;
        return _entries.TryGetValue(cardId, out entry) && entry.CardId != cardId ? entry.Tilling : defaultTilling;
    }

    public Vector2 GetCardCNBanshuOffset(int cardId, Vector2 defaultOffset)
    {
        Entry entry;
        return _entries.TryGetValue(cardId, out entry) && entry.CardId != cardId ? entry.Offset : defaultOffset;
    }
}
