/*
 * Keeps deck lists grouped by Format, with each format holding a list of deck groups, and answers
 * lookups over them. The adders file a non-empty group into one format bucket. Every query
 * flattens one bucket, or all buckets for Format.All, then filters by attribute, deck ID,
 * emptiness or usability. Insertion order is kept, so "first" results favour groups that were
 * added earlier.
 */
using System.Collections.Generic;
using System.Linq;
using Cute;

namespace Wizard
{
    public class DisplayDeckListParamData
    {
        /// <summary>
        /// The constructor gives every Format value, All included, its own empty bucket, so
        /// indexing by any Format never misses a key.
        /// </summary>
        public Dictionary<Format, List<List<DeckData>>> DeckList { get; private set; }
        public DeckData PrimaryFirstDisplayDeck { get; set; }

        public DisplayDeckListParamData()
        {
            DeckList = new Dictionary<Format, List<List<DeckData>>>();
            foreach (Format format in System.Enum.GetValues(typeof(Format)))
            {
                DeckList[format] = new List<List<DeckData>>();
            }
        }

        public void AddDeckList(List<DeckData> deckDatas)
        {
            if (!deckDatas.IsNotNullOrEmpty())
            {
                return;
            }

            // The whole group is filed under its first deck's format, and a group that mixes
            // formats is not split.
            DeckList[deckDatas.First().Format].Add(deckDatas);
        }

        public void AddDeckListWithFormat(List<DeckData> deckDatas, Format format)
        {
            if(!deckDatas.IsNotNullOrEmpty())
            {
                return;
            }

            DeckList[format].Add(deckDatas);
        }

        /// <summary>
        /// Returns true both when no deck has the attribute and when matching decks exist only in
        /// formats other than the one asked for.
        /// </summary>
        public bool IsDeckListByAttributeEmpty(DeckAttributeType deckAttributeType , Format format = Format.All)
        {
            List<DeckData> deckList = GetDeckListByAttribute(deckAttributeType, format);
            if(deckList == null)
            {
                return true;
            }
            if(deckList.Count == 0)
            {
                return true;
            }
            return false;
        }

        public List<DeckData> GetDeckListByAttribute(DeckAttributeType deckAttributeType , Format format = Format.All)
        {
            return GetDeckListByFormat(format).Where(deck => deck.DeckAttributeType == deckAttributeType).ToList();
        }

        public List<DeckData> GetDeckListByAttributeNoEmpty(DeckAttributeType deckAttributeType , Format format = Format.All)
        {
            return GetDeckListByAttribute(deckAttributeType, format).Where(deck => !deck.IsNoCard()).ToList();
        }

        public DeckData GetDeckByAttribute(DeckAttributeType deckAttributeType, int deckId, Format format = Format.All)
        {
            DeckData returnDeckData = GetDeckListByAttribute(deckAttributeType, format).FirstOrDefault(deckData => deckData.GetDeckID() == deckId);
            if(returnDeckData != null)
            {
                return returnDeckData;
            }
            else
            {
                // Without a match, this fallback ignores deckId and looks up the currently
                // selected deck ID in the recommended decks, so it returns null when that ID is
                // absent too.
                int id = GameMgr.GetIns().GetDataMgr().GetSelectDeckId();
                GameMgr.GetIns().GetDataMgr().m_RecommendDeckDataDict.TryGetValue(id, out returnDeckData);
                return returnDeckData;
            }
        }

        public List<DeckData> GetDeckListByFormat(Format format)
        {
            List<DeckData> returnValue = new List<DeckData>();

            // All merges every bucket, including the one keyed by Format.All itself.
            if(format == Format.All)
            {
                DeckList.Values.ToList().ForEach(deckLists => deckLists.ForEach(deckList => returnValue.AddRange(deckList)));
            }
            else
            {
                DeckList[format].ForEach(deckList => returnValue.AddRange(deckList));
            }

            return returnValue;
        }

        public List<List<DeckData>> GetDeckList(Format format = Format.All)
        {
            List<List<DeckData>> returnValue = new List<List<DeckData>>();

            if (format == Format.All)
            {
                DeckList.Values.ToList().ForEach(deckList => returnValue.AddRange(deckList));
            }
            else
            {
                returnValue.AddRange(DeckList[format]);
            }

            return returnValue;
        }

        /// <summary>
        /// Returns true as soon as one deck in the format has IsNoCard false; an empty bucket gives
        /// false.
        /// </summary>
        public bool IsExistDeckListByFormat(Format format = Format.All)
        {
            foreach (DeckData deckData in GetDeckListByFormat(format))
            {
                if(!deckData.IsNoCard())
                {
                    return true;
                }
            }
            return false;
        }

        public Format GetAnyFormatExistCustomDeck(Format priorityFormat , bool isAllowFomatNone)
        {
            if(IsExistDeckListByFormat(priorityFormat))
            {
                return priorityFormat;
            }
            // Fallback order: the first custom deck with cards, in any format, supplies its
            // format; otherwise Max when allowed, else priorityFormat. For example, a priority
            // format holding only card-less decks, with no filled custom deck and isAllowFomatNone
            // true, gives Max.
            Format returnFormat = isAllowFomatNone ? Format.Max : priorityFormat;
            DeckData deckData = GetDeckListByAttributeNoEmpty(DeckAttributeType.CustomDeck).FirstOrDefault();
            if(deckData != null)
            {
                returnFormat = deckData.Format;
            }

            return returnFormat;
        }

        public DeckData GetEnableUseFirstDeck(Format format)
        {
            // Returns null when no deck in the format passes IsUsable.
            return GetDeckListByFormat(format).FirstOrDefault(deck => deck.IsUsable());            
        }
    }
}
