/*
 * Buffers incoming messages and tracks how far they have been applied. SequenceAlreadyNumber holds
 * the highest number applied. CheckStockData turns away numbers at or below it and some
 * duplicates. GetFrontData yields the buffered entry with the lowest number, and
 * GetMaxSequenceNumber finds the end of the unbroken run above the applied number.
 * Opponent-disconnect messages are given the next number and accepted without the other checks,
 * and while IsStartOpen is false the lookups return null.
 */
using static NetworkBattleDefine;
using System.Collections.Generic;
using System.Linq;
using Cute;

public class StockReceiveMgr : StockSequenceMgr
{
    public event System.Action OnUpdateMaxSequenceNumber;
    /// <summary>
    /// Numbers assigned to "OppoDisconnect" messages; CheckStockData accepts any message carrying
    /// one of them at once.
    /// </summary>
    List<int> DisConnectIndexList = new List<int>();
    /// <summary>
    /// When false, GetFrontData and FindData return null, holding back delivery while StockData
    /// still buffers messages.
    /// </summary>
    public bool IsStartOpen = true;

    public StockReceiveMgr(string name) : base(name)
    {
       
    }

    public int SequenceAlreadyNumber
    {
        get;
        private set;
    }

    public Dictionary<string, object> GetFrontData()
    {
        if(IsStartOpen == false)
        {
            return null;
        }
        
        lock (sequenceDataList)
        {
            if (sequenceDataList.Count == 0)
            {
                return null;
            }

            // Despite its name, maxValue ends up holding the smallest number; -1 means nothing has
            // been seen yet.
            int maxValue = -1;
            Dictionary<string, object> maxValueData = new Dictionary<string, object>();

            foreach(var data in sequenceDataList)
            {
               // Example: buffered numbers 7, 5, 6 give the entry numbered 5; with equal numbers
               // the earlier list entry is kept.
               if(maxValue == -1 ||  GetSequenceNumber(data) < maxValue)
               {
                    maxValue = GetSequenceNumber(data);
                    maxValueData = data;
               }
            }
            return maxValueData;
        }
    }

    public Dictionary<string, object> FindData(int sequenceNum)
    {
        if (IsStartOpen == false)
        {
            return null;
        }
        
        lock (sequenceDataList)
        {
            if (sequenceDataList.Count == 0)
            {
                return null;
            }

            // List.Find returns null when no entry has that number.
            return sequenceDataList.Find(x => GetSequenceNumber(x) == sequenceNum);
        }
    }

    public int GetMaxSequenceNumber()
    {
        if (sequenceDataList.Count == 0)
        {
            // With nothing buffered, the unbroken run ends at the applied number itself.
            return SequenceAlreadyNumber;
        }

        int maxSequenceNumber = SequenceAlreadyNumber;

        bool wasChange = false;
        lock (sequenceDataList)
        {
            // The list is unordered, so the scan restarts after each hit. Example: applied 4 with
            // 5, 6, 8 buffered finds 5, then 6, then no 7, and returns 6.
            do
            {
                wasChange = false;
                foreach (var data in sequenceDataList)
                {
                    if (GetSequenceNumber(data) == maxSequenceNumber + 1)
                    {
                        maxSequenceNumber = GetSequenceNumber(data);
                        wasChange = true;
                        break;
                    }
                }
            } while (wasChange);
        }

        return maxSequenceNumber;
    }

    public bool CheckStockData(Dictionary<string, object> data)
    {
        // A disconnect marker skips the stale and duplicate checks below.
        if (DisConnectIndexList.Any(d => { return d == GetSequenceNumber(data); }))
        {
            return true;
        }
        int dataSequenceNumber = GetSequenceNumber(data);
        string dataUri = data["uri"].ToString();

        // Example: applied 10 and incoming 10 gives false; incoming 11 goes on to the duplicate
        // check.
        if (dataSequenceNumber <= SequenceAlreadyNumber)
        {
            Wizard.LocalLog.AccumulateLastTraceLog("CheckStockData False  SequenceAlreadyNumber " + SequenceAlreadyNumber + "dataSequenceNumber" + dataSequenceNumber);
            return false;
        }
        lock (sequenceDataList)
        {
            // A repeated number is rejected only when some buffered entry, not necessarily the one
            // with that number, has the same uri; otherwise the message is accepted.
            if(sequenceDataList.Any(d=> { return dataSequenceNumber == GetSequenceNumber(d); }))
            {
                Wizard.LocalLog.AccumulateLastTraceLog("CheckStockData False Already dataSequenceNumber" + dataSequenceNumber);
                if (sequenceDataList.Any(d => d["uri"].ToString() == dataUri))
                {
                    Wizard.LocalLog.AccumulateLastTraceLog("CheckStockData False Already Uri" + dataUri);
                    return false;
                }
            }
        }
        return true;
    }

    public void SettingOppoDisconnectSequenceNumber(Dictionary<string, object> data)
    {
        if (data["uri"].ToString() == "OppoDisconnect")
        {
            // Stored as a string because GetSequenceNumber parses the value's ToString. Example:
            // applied 12 gives "13", and 13 is recorded as a disconnect number.
            data[sequenceName] = (SequenceAlreadyNumber + 1).ToString();
            DisConnectIndexList.Add(SequenceAlreadyNumber+1);
        }
    }

    public void UpdateSequenceAlreadyNumber(Dictionary<string, object> data)
    {
        int dataSequenceNumber = GetSequenceNumber(data);

        // Only moves forward, so a late older message leaves it unchanged.
        if (SequenceAlreadyNumber < dataSequenceNumber)
        {
            SequenceAlreadyNumber = dataSequenceNumber;
        }
    }

    public bool IsNoStockData(Dictionary<string, object> data)
    {
        // Judge-result and battle-finish messages, messages without the sequence key, and number 0
        // (including RoomEntry retries, see GetSequenceNumber) all report true.
        if (data["uri"].ToString() == NetworkBattleURI.JudgeResult.ToString() ||
            data["uri"].ToString() == NetworkBattleURI.BattleFinish.ToString())
        {
            return true;
        }
        if (data.ContainsKey(sequenceName) == false)
        {
            return true;
        }

        return GetSequenceNumber(data) == 0;
    }

    public void Recovery(int sequenceAlreadyNumber)
    {
        // Unlike UpdateSequenceAlreadyNumber this may move the number backward, and the buffer is
        // emptied.
        SequenceAlreadyNumber = sequenceAlreadyNumber;
        ClearSequenceDataList();
        OnUpdateMaxSequenceNumber.Call();
    }

    public void SetSequenceNumber(int num)
    {
        // Sets the number without clearing the buffer or raising OnUpdateMaxSequenceNumber.
        SequenceAlreadyNumber = num;
    }
}
