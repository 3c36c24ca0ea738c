/*
 * Response holding friend counts and the friend list.
 */
using UnityEngine;
using System.Collections.Generic;
using Wizard;
using LitJson;

public class FriendInfo : HeaderData
{
    public FriendInfoDetail data;

    /// <summary>
    /// Replaces data with an empty detail whose counts are zero and whose list is empty but not
    /// null.
    /// </summary>
    public void Initialize()
    {
        data = new FriendInfoDetail();
    }
}

public class FriendInfoDetail
{
    public int friendCount;
    public int friendMaxCount;

    public List<UserFriend> friendList = new List<UserFriend>();
}
