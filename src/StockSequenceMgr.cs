/*
 * Base for both managers: holds a list of message dictionaries and the key, sequenceName, under
 * which each message stores its sequence number. Adding and removing lock the list, while
 * ClearSequenceDataList and the read helpers do not. GetSequenceNumber parses the number from the
 * value's string form and is the basis of every ordering and lookup in the subclasses.
 */
using System.Collections.Generic;
public class StockSequenceMgr
{
    /// <summary>
    /// Used as the lock object here and in both subclasses; GetStockDataList returns it directly.
    /// </summary>
    protected List<Dictionary<string, object>> sequenceDataList = new List<Dictionary<string, object>>();
    protected string sequenceName = "";

    /// <summary>
    /// Holds a message's sequence value and uri as strings, as produced by GetAllSequenceNum.
    /// </summary>
    public class StringSequenceData
    {
        public StringSequenceData(string num,string uri)
        {
            SequenceNum = num;
            SequenceUri = uri;
        }

        public string SequenceNum
        {
            get;
            private set;
        }
        public string SequenceUri
        {
            get;
            private set;
        }
    }

    public StockSequenceMgr(string name)
    {
        sequenceName = name;
    }

    public List<Dictionary<string, object>> GetStockDataList()
    {
        return sequenceDataList;
    }

    public void RemoveSelectData(Dictionary<string, object> data)
    {
        if(data != null)
        {
            lock (sequenceDataList)
            {
                // Dictionary does not override Equals, so only this exact instance is removed, not
                // a copy with equal contents.
                sequenceDataList.Remove(data);
            }
        }
    }

    public bool IsEmpty()
    {
        return sequenceDataList.Count == 0;
    }

    public virtual void StockData(Dictionary<string, object> data)
    {
        lock (sequenceDataList)
        {
            sequenceDataList.Add(data);
        }
    }

    public int GetSequenceNumber(Dictionary<string, object> data)
    {
        if (data != null)
        {
            // A RoomEntry message carrying a "retry" key counts as number 0 whatever its sequence
            // field says.
            if (data.ContainsKey("uri") &&
                 data.ContainsKey("retry") &&
                 data["uri"].ToString() == "RoomEntry")
            {
                return 0;
            }
        }
        if (data.ContainsKey(sequenceName))
        {
            // Parsing ToString lets the value be stored as an int or a string; a non-numeric value
            // throws FormatException.
            return int.Parse(data[sequenceName].ToString());
        }
        return 0;
    }

    public void ClearSequenceDataList()
    {
        sequenceDataList.Clear();
      
    }

    public int GetSequenceDataCount()
    {
        if(sequenceDataList == null)
        {
            return 0;
        }
        return sequenceDataList.Count;
    }

    public List<StringSequenceData> GetAllSequenceNum()
    {
        List<StringSequenceData> sequenceNumList = new List<StringSequenceData>();

        for (int i = 0; i < sequenceDataList.Count; ++i)
        {
            // Entries without the sequence key are skipped; those with it must also have "uri".
            if (sequenceDataList[i].ContainsKey(sequenceName))
            {
                sequenceNumList.Add(new StringSequenceData(sequenceDataList[i][sequenceName].ToString(),sequenceDataList[i]["uri"].ToString()));
            }
        }

        return sequenceNumList;
    }

    public bool IsIncludedSequenceName(Dictionary<string, object> receivedMessage)
    {
        return receivedMessage.ContainsKey(sequenceName);
    }

    public bool IsIncludedUri(string uri)
    {
        // Every buffered entry must have a "uri" key, or the indexer throws KeyNotFoundException.
        return sequenceDataList.Exists(x => x["uri"].ToString() == uri);
    }
}
