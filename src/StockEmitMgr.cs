/*
 * Tracks outgoing messages by the sequence key given to the constructor. StockData puts each
 * message into the base pending list and, unless one with the same "pubSeq" value is already held,
 * also into a second history list that is cleared by ResetSequence and nowhere else in this class.
 * SequenceNumber starts at 1, is raised by AddSequenceNumber and overwritten by Recovery, which
 * also empties the pending list; both raise OnUpdateCurrentSequenceNumber. GetSelectData reads the
 * pending list first and falls back to the history.
 */
using System.Collections.Generic;
using System.Linq;
using Cute;

public class StockEmitMgr : StockSequenceMgr
{
    public static float WAIT_ACK_TIMEOUT = 3.0f;
    public System.Action OnUpdateCurrentSequenceNumber;

    long                _emitTime;
    /// <summary>
    /// History of sent messages; an entry lacking "pubSeq" never counts as a duplicate, so each
    /// such message is appended.
    /// </summary>
    List<Dictionary<string, object>> _pubSequenceSendAllData = new List<Dictionary<string, object>>();

    public StockEmitMgr(string name) : base(name)
    {
        SequenceNumber = 1;
    }

    public int SequenceNumber
    {
        get;
        private set;
    }
    
    public override void StockData(Dictionary<string, object> data)
    {
        // The pending list receives every message, even one the history check below drops.
        base.StockData(data);
        bool IsAlready = false;
        if (_pubSequenceSendAllData.Count > 0)
        {
            for (int i = 0; i < _pubSequenceSendAllData.Count; i++)
            {
                if (_pubSequenceSendAllData[i].ContainsKey("pubSeq"))
                {
                    if (data.ContainsKey("pubSeq"))
                    {
                        // object.Equals compares the boxed values, so a string "5" and an int 5
                        // count as different pubSeq values.
                        if (object.Equals(_pubSequenceSendAllData[i]["pubSeq"], data["pubSeq"]))
                        {
                            IsAlready = true;
                            break;
                        }
                    }
                }
            }
        }
        if (IsAlready == false)
        {
            _pubSequenceSendAllData.Add(data);
        }
    }

    public void AddSequenceNumber()
    {
        SequenceNumber += 1;
        OnUpdateCurrentSequenceNumber.Call();
    }

    public void ResetSequence()
    {
        SequenceNumber = 1;
        // The pending list is left as it is; only the history and the counter are reset.
        _pubSequenceSendAllData.Clear();
    }

    public Dictionary<string, object> GetSelectData(int num)
    {
        // A match in the pending list wins; the history is searched only when none is found, for
        // example after RemoveSelectData or Recovery dropped the entry from the pending list.
        Dictionary<string, object> findData = sequenceDataList.FirstOrDefault(d => GetSequenceNumber(d) == num);
        if(findData == null)
        {
            findData = _pubSequenceSendAllData.FirstOrDefault(d => GetSequenceNumber(d) == num);
        }

        return findData;
    }

    /// <summary>
    /// Searches the history alone, so it still finds entries already removed from the pending list.
    /// </summary>
    public Dictionary<string, object> GetAllSelectData(int num)
    {
        return _pubSequenceSendAllData.FirstOrDefault(d => GetSequenceNumber(d) == num);
    }

    public void FirstAddSequenceDataList(Dictionary<string, object> info)
    {
        lock (sequenceDataList)
        {
            // Index 0 puts info ahead of older entries, so GetSelectData's FirstOrDefault returns
            // it before any other entry with the same number.
            sequenceDataList.Insert(0, info);
        }
    }

    public List<Dictionary<string, object>> GetSequenceAllData()
    {
        // Returns the live list, not a copy, so changes made by callers act on this manager's
        // pending data.
        return sequenceDataList;
    }

    public void Recovery(int sequenceNumber)
    {
        // The history list is kept; only the pending list is cleared.
        SequenceNumber = sequenceNumber;
        ClearSequenceDataList();
        OnUpdateCurrentSequenceNumber.Call();
    }

    public void SetEmitTime(long emitTime)
    {
        _emitTime = emitTime;
    }

    public long GetEmitTime()
    {
        return _emitTime;
    }
}
