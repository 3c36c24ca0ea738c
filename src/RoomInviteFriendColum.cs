/*
 * A friend list row for room invites that adds guild and friend badges to the base player display.
 * After the base class applies the player data, each badge present on the row is shown or hidden
 * according to the player's guild-member and friend flags.
 */
using UnityEngine;
using Wizard.UIFriend;
using System.Collections.Generic;

public class RoomInviteFriendColum : Wizard.UIFriend.FriendDataBase {

    [SerializeField]
    public UIButton ButtonObject;

    [SerializeField]
    private UISprite _guildIcon;
    [SerializeField]
    private UISprite _friendIcon;

    [SerializeField]
    private UILabel ButtonLabel;

    [SerializeField]
    public GameObject UnderLineObject;

    protected int EmblemId;
    protected int DegreeId;
    protected int RankId;


    public override void SetPlayerData(Wizard.UIFriend.Friend.PlayerData inPlayerData, List<string> inLoadList)
    {
        base.SetPlayerData(inPlayerData, inLoadList);

        // The null checks let row prefabs leave out either badge.
        if (_guildIcon != null)
        {
            _guildIcon.gameObject.SetActive(inPlayerData.IsSameGuildMember);
        }

        if (_friendIcon != null)
        {
            _friendIcon.gameObject.SetActive(inPlayerData.isFriend);
        }
    }
}
