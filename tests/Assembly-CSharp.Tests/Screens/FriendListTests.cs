using System.Collections.Generic;
using Xunit;

namespace Wizard.Tests.Screens
{
    /// <summary>The friend list: a request the other player approves makes a friend on both sides.</summary>
    public sealed class FriendListTests
    {
        [Fact]
        public void AnApprovedRequestPutsTheFriendInTheList()
        {
            using (var session = new ServerSession(u => u.Name = "Self"))
            {
                GameServer.User other = session.Server.Users.SignUp("other-device", u => u.Name = "Other");
                var send = new FriendApplySendTask();
                send.SetParameter(other.ViewerId);
                session.ConnectOk(send);

                // The other player approves from their own session.
                session.SignInAs(other);
                var approve = new FriendApplyApproveTask();
                approve.SetParameter(Assert.Single(other.ReceivedApplies).ApplyId);
                session.ConnectOk(approve);

                session.SignInAs(session.User);
                var info = new FriendInfoTask();
                info.SetParameter();
                session.ConnectOk(info);
                UserFriend friend = Assert.Single(Wizard.Data.FriendInfo.data.friendList);
                Assert.Equal(other.ViewerId, friend.viewerId);
                Assert.Equal("Other", friend.name);
                Assert.Equal(1, Wizard.Data.FriendInfo.data.friendCount);
            }
        }

        [Fact]
        public void AnInviteDuringRotationRoomMaintenanceOffersUnlimitedForTheSavedRotation()
        {
            int format = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.ROOM_MATCH_FORMAT);
            using (var game = new GameAtMyPage())
            {
                try
                {
                    var myPage = new MyPageTask();
                    myPage.SetParameter();
                    game.Session.ConnectOk(myPage);
                    Wizard.Data.MaintenanceCodeList = new List<NetworkDefine.MAINTENANCE_TYPE> { NetworkDefine.MAINTENANCE_TYPE.ROOM_ROTATION };
                    PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.ROOM_MATCH_FORMAT, (int)Format.Rotation);
                    // the rule window the invite opens, in its plainest form
                    PrefabBuilder.Provide(NtRoomRuleSelectDialog.ROOM_PREFAB_PATH, () => PrefabBuilder.Filled<NtRoomRuleSelectDialog>("NtRoomRuleSelectWindow"));
                    UIFriend.Friend friend = game.Open<UIFriend.Friend>(UIManager.ViewScene.Friend);

                    friend.InviteFriendMatchRoom(new UIFriend.Friend.PlayerData { ViewerId = GameServer.Apis.OtherPlayerViewerId });

                    NtRoomRuleSelectDialog dialog = UIManager.GetInstance().NowOpenDialog.GetComponentInChildren<NtRoomRuleSelectDialog>();
                    Assert.Equal(Format.Unlimited, PrefabBuilder.Get<RoomMatch.RoomRuleSetting>(dialog, "_setting").BattleParameterInstance.DeckFormat);
                    UIManager.GetInstance().dialogAllClear();
                }
                finally
                {
                    PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.ROOM_MATCH_FORMAT, format);
                    Wizard.Data.MaintenanceCodeList = new List<NetworkDefine.MAINTENANCE_TYPE>();
                    UnityEngine.Resources.Provide(NtRoomRuleSelectDialog.ROOM_PREFAB_PATH, () => null);
                }
            }
        }
    }
}
