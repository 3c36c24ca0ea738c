/*
 * Response for a friend battle invitation, holding the room id and battle parameters.
 */
using Wizard;
using Wizard.Net;

public class InviteFriendBattle : HeaderData
{
    public string RoomId { get; set; }
    public BattleParameter BattleParameterInstance { get; set; }
}
