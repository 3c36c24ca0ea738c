using System.Collections;
using LitJson;
using UnityEngine;
using Xunit;

namespace Wizard.Tests.Screens
{
    /// <summary>
    /// My page's counts as the server gives them from the player's presents, missions and friend
    /// requests; and a banner's tap.
    /// </summary>
    public sealed class MyPageTests
    {
        [Fact]
        public void MyPageCountsThePlayersPresentsMissionRewardsAndFriendRequests()
        {
            // The game's managers (the open flags my page sets), before the session's new start.
            TestGame.Start();
            using (var session = new ServerSession(u => u.Name = "Player"))
            {
                new GameObject("UIManager").AddComponent<UIManager>();
                Cute.Toolbox.DeviceManager = new GameObject("Device").AddComponent<Cute.DeviceManager>();
                GameServer.User other = session.Server.Users.SignUp("other-device", u => u.Name = "Other");
                session.SignInAs(other);
                var send = new FriendApplySendTask();
                send.SetParameter(session.User.ViewerId);
                session.ConnectOk(send);
                session.SignInAs(session.User);
                var load = new LoadTask();
                load.SetParameter();
                session.ConnectOk(load);

                var myPage = new MyPageTask();
                myPage.SetParameter();
                session.ConnectOk(myPage);
                Assert.Equal("Player", Wizard.Data.Load.data._userInfo.name);
                Assert.Equal(1, Wizard.Data.MyPage.data.unread_mail_count);
                Assert.Equal(0, Wizard.Data.MyPage.data.unreceived_mission_reward_count);
                Assert.Equal(1, Wizard.Data.MyPage.data.ReceiveFriendApplyCount);
                Assert.False(Wizard.Data.MyPage.data.IsExistUnfinishedBattle);

                // Approving the request clears the mission of making a friend, whose reward waits in the box.
                var approve = new FriendApplyApproveTask();
                approve.SetParameter(session.User.ReceivedApplies[0].ApplyId);
                session.ConnectOk(approve);
                var again = new MyPageTask();
                again.SetParameter();
                session.ConnectOk(again);
                Assert.Equal(2, Wizard.Data.MyPage.data.unread_mail_count);
                Assert.Equal(1, Wizard.Data.MyPage.data.unreceived_mission_reward_count);
                Assert.Equal(0, Wizard.Data.MyPage.data.ReceiveFriendApplyCount);
                Cute.Toolbox.DeviceManager = null;
            }
        }

        [Fact]
        public void ADialogInfoBannerWithoutImagesTakesItsTapAndOpensNothing()
        {
            TestGame.Start();
            var info = new MyPageBannerBase.BannerInfo();
            info.Parse(JsonMapper.ToObject("{\"image_name\":\"banner/info.png\",\"click\":\"dialog_info\",\"status\":\"\"}"));
            GameObject image = new GameObject("BannerImage");
            image.AddComponent<UITexture>();
            new GameObject("Banner").AddComponent<Banner>().Bind(image, info);

            UIEventListener.Get(image).onClick(image);
            Assert.Null(UIManager.GetInstance().NowOpenDialog);
        }

        /// <summary>A banner that binds the game's own click handler to an image.</summary>
        private sealed class Banner : MyPageBannerBase
        {
            protected override IEnumerator CreateBannerImage()
            {
                yield break;
            }

            public void Bind(GameObject image, BannerInfo info)
            {
                InitializeEventHandler(image, info);
            }
        }
    }
}
