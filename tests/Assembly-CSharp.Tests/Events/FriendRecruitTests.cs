using System;
using System.Linq;
using UnityEngine;
using Wizard.Tests.Screens;
using Xunit;

namespace Wizard.Tests.Events
{
    /// <summary>The friend recruit page: an old player's friends still beginners offered to recruit.</summary>
    public sealed class FriendRecruitTests
    {
        [Fact]
        public void AnOldPlayersPageOffersItsBeginnerFriendsToRecruit()
        {
            using (var game = new GameAtMyPage())
            {
                try
                {
                    // an old player (a month since it signed up) with a new player among its friends
                    GameServer.User newPlayer = game.Session.Server.Users.SignUp("recruit-new-player", u => u.Name = "Newcomer");
                    game.Session.Server.Users.Update(game.User, u =>
                    {
                        u.CreatedAt -= (long)TimeSpan.FromDays(30).TotalSeconds;
                        u.Friends.Add(newPlayer.ViewerId);
                    });

                    NtFriendRecruitActivity page = game.Open<NtFriendRecruitActivity>(UIManager.ViewScene.NtFriendRecruitActivity);
                    NtFriendRecruitActivityInfo info = Wizard.Data.NtFriendRecruitActivityInfo;
                    Assert.Equal(GameServer.Apis.RECRUIT_TYPE_OLD, info.SelfType);
                    Assert.Equal(new[] { newPlayer.ViewerId }, info.RecruitFriendList.Select(p => p.ViewerId));
                    Assert.Empty(info.SurePlayerDataInfoListForActiver);

                    NtFriendRecruitActivityContentUI content = PrefabBuilder.Get<NtFriendRecruitActivityContentUI>(page, "_activityContent");
                    Assert.Equal(new[] { "Newcomer" }, PrefabBuilder.Get<UIGrid>(content, "_inviteGrid").GetComponentsInChildren<NtFriendRecruitItem>()
                        .Select(row => PrefabBuilder.Get<UILabel>(row, "friendName").text));
                }
                finally
                {
                    Wizard.Data.NtFriendRecruitActivityInfo = new NtFriendRecruitActivityInfo();
                }
            }
        }

        [Fact]
        public void ClosingThePageUnloadsItsBackgroundAndCharacter()
        {
            using (var game = new GameAtMyPage())
            {
                try
                {
                    NtFriendRecruitActivity page = game.Open<NtFriendRecruitActivity>(UIManager.ViewScene.NtFriendRecruitActivity);
                    NtFriendRecruitActivityInfo info = Wizard.Data.NtFriendRecruitActivityInfo;
                    Cute.ResourcesManager resources = Cute.Toolbox.ResourcesManager;
                    string[] paths =
                    {
                        resources.GetAssetTypePath(info.BgTextureName, Cute.ResourcesManager.AssetLoadPathType.Background),
                        resources.GetAssetTypePath(info.CharactId, Cute.ResourcesManager.AssetLoadPathType.ClassCharaBase),
                    };
                    Assert.All(paths, p => Assert.True(resources.IsLoadedAssetBundle(p)));

                    page.OnCloseBtnClick();
                    game.Settle(() => UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.MyPage);
                    Assert.All(paths, p => Assert.False(resources.IsLoadedAssetBundle(p)));
                }
                finally
                {
                    Wizard.Data.NtFriendRecruitActivityInfo = new NtFriendRecruitActivityInfo();
                }
            }
        }
    }
}
