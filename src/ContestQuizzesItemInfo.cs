/*
 * Holds one contest vote as the views read it: ids, title, logo name, start and end times,
 * candidate list, vote limits and the chosen candidate. Setting either time also rebuilds its
 * formatted string. The vote type picks which system-text key each button or sign label uses. The
 * end time is compared with the player's current time, both to tell whether voting has closed and
 * to choose the go label.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
public class ContestQuizzesItemInfo {

    public enum VoteType
    {
        USE_ITEM = 0,//使用道具
        NO_ITEM = 1,   //未使用道具
        // The tabs of the current vote and the past ones, by the same indexes
        Now = 0,
        Past = 1,
    }

    public int voteId = 0;
    public string title = "";
    public string logoIcon = "";
    DateTime _endTime;
    DateTime _startTime;
    public string startTimeStr = "";
    public string endTimeStr = "";
    public List<ContestQuizzesPlayerInfo> playerList = new List<ContestQuizzesPlayerInfo>();
    public int minVoteNum = 0;
    public int maxVoteNum = 0;
    public int votePlayerId = 0;
    public List<Wizard.PurchaseRewardInfo> rewardInfoList = new List<Wizard.PurchaseRewardInfo>();
    public VoteType voteType = VoteType.USE_ITEM;
    public string desc = "";

    /// <summary>
    /// The value is stored as given and converted to local time on every read. endTimeStr is
    /// rebuilt only when a new value is assigned.
    /// </summary>
    public DateTime endTime
    {
        get
        {
            return Wizard.ConvertTime.ToLocalByDateTime(_endTime);
        }
        set
        {
            _endTime = value;
            endTimeStr = Wizard.ConvertTime.ToLocal(_endTime, Wizard.ConvertTime.FORMAT.TIME_DATE_LONG);
        }
    }

    /// <summary>
    /// Unlike endTime, the getter returns the stored value with no local conversion.
    /// </summary>
    public DateTime startTime
    {
        get
        {
            return _startTime;
        }
        set
        {
            _startTime = value;
            startTimeStr = Wizard.ConvertTime.ToLocal(_startTime, Wizard.ConvertTime.FORMAT.TIME_DATE_LONG);
        }
    }

    public string getVoteBtnStr()
    {
        if (voteType == VoteType.NO_ITEM)
        {
            return Wizard.Data.SystemText.Get("Nt_ContestQuizzes_013");
        }
        else
        {
            return Wizard.Data.SystemText.Get("Nt_ContestQuizzes_008");
        }
    }

    public string getVoteConfirmBtnStr()
    {
        if (voteType==VoteType.NO_ITEM)
        {
            return Wizard.Data.SystemText.Get("Nt_ContestQuizzes_018");
        }
        else
        {
            return Wizard.Data.SystemText.Get("Nt_ContestQuizzes_017");
        }
    }

    public string getVotedSign()
    {
        if (voteType==VoteType.NO_ITEM)
        {
            return Wizard.Data.SystemText.Get("Nt_ContestQuizzes_025");
        }
        return Wizard.Data.SystemText.Get("Nt_ContestQuizzes_024");
    }

    /// <summary>
    /// Returns true once the end time is at or before now, so an end time equal to now already
    /// counts as finished.
    /// </summary>
    public bool isEndtimeFinish()
    {
        DateTime now = Wizard.PlayerStaticData.UserTime.GetNowTime();
        TimeSpan s1 = endTime - now;
        if(s1.TotalSeconds <= 0)
        {
            return true;
        }
        return false;
    }

    public string getCurrentItemGoLabel()
    {

        DateTime now = Wizard.PlayerStaticData.UserTime.GetNowTime();
        TimeSpan s1 = endTime - now;
        // Only an item-using vote whose end time has passed gets the closed label; a no-item vote
        // keeps the normal label even after it ends.
        if(voteType == VoteType.USE_ITEM && s1.TotalSeconds <= 0)
        {
            return Wizard.Data.SystemText.Get("Nt_ContestQuizzes_036");
        }
        else
        {
            return Wizard.Data.SystemText.Get("Nt_ContestQuizzes_006");
        }
    }

    public Texture getLogoRes()
    {
        string resPath = Cute.Toolbox.ResourcesManager.GetAssetTypePath(logoIcon, Cute.ResourcesManager.AssetLoadPathType.ContestQuizzes);
        return Cute.Toolbox.ResourcesManager.LoadObject<Texture>(resPath, true);
    }

    /// <summary>
    /// Builds the same path as getLogoRes but with the flag false; this is the form the manager
    /// collects for preloading.
    /// </summary>
    public string getLogoLoadPath() 
    {
        return Cute.Toolbox.ResourcesManager.GetAssetTypePath(logoIcon, Cute.ResourcesManager.AssetLoadPathType.ContestQuizzes, false);
    }

    public string getVotePlayerName()
    {
        string stri = "";
        // Zero means no candidate has been voted for and gives an empty name; an id that
        // playerList does not contain also gives an empty string.
        if (votePlayerId != 0)
        {
            for (int i = 0; i < playerList.Count; i++)
            {
                if (playerList[i].playerId == votePlayerId)
                {
                    stri = playerList[i].playerName;
                    break;
                }
            }
        }
        return stri;
    }

}
