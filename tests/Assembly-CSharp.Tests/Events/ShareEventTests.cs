using System.Linq;
using UnityEngine;
using Wizard.Tests.Screens;
using Xunit;

namespace Wizard.Tests.Events
{
    /// <summary>The share event page: the reward of a level the shares of all players reached is claimed, once.</summary>
    public sealed class ShareEventTests
    {
        private static void Tap(GameObject target)
        {
            UICamera.Notify(target, "OnClick", null);
        }

        [Fact]
        public void AReachedLevelsRewardIsGivenOnce()
        {
            using (var game = new GameAtMyPage())
            {
                try
                {
                    // a player of the first rank (as a new account), the shares of the first level made by players elsewhere
                    game.Session.Server.Users.Update(game.User, u => u.Ranks[GameServer.Apis.FORMAT_ROTATION] = new GameServer.RankState());
                    var load = new LoadTask();
                    load.SetParameter();
                    game.Session.ConnectOk(load);
                    GameServer.Apis.ShareEventShares = 10;
                    var info = new NtShareEventInfoTask();
                    info.SetParameter();
                    game.Session.ConnectOk(info);
                    NtShareEventPage page = game.Open<NtShareEventPage>(UIManager.ViewScene.NtShareEventPage);
                    Transform[] rows = null;
                    game.Settle(() => (rows = page.GridReward.transform.Cast<Transform>().Where(r => r.gameObject.activeSelf).ToArray()).Length > 0);

                    // the first level alone is marked to claim
                    Transform row = Assert.Single(rows, r => r.Find("selectEffect") != null);
                    Assert.Equal(1, Wizard.Data.NtShareEventInfo.data.rewardList[int.Parse(row.name)].level_id);
                    GameObject img = row.Find("img").gameObject;
                    Tap(img);
                    UIManager ui = UIManager.GetInstance();
                    game.Settle(() => ui.NowOpenDialog != null && ui.NowOpenDialog.GetTitleLabelStr() == "NtShareEvent_011");
                    Tap(ui.NowOpenDialog.transform.Find("ButtonBase/Button1").gameObject);
                    game.Settle(() => ui.NowOpenDialog == null && Wizard.Data.NtShareEventInfo.data.rewardList.Single(r => r.level_id == 1).has_got);

                    Assert.Contains(3000012L, game.User.Sleeves);
                    Assert.Contains(3000012, Wizard.Data.Load.data._acquiredSleeveList);
                    // shown taken, no longer claimed by a tap
                    Assert.True(row.Find("txtGet").gameObject.activeSelf);
                    Assert.Null(row.Find("selectEffect"));
                    Assert.Null(UIEventListener.Get(img).onClick);

                    // asked again: refused, nothing given twice
                    var again = new NtShareEventReceiveRewardTask();
                    again.SetParameter(GameServer.Apis.SHARE_EVENT_ID, 1);
                    game.Session.Connect(again);
                    Assert.Equal(new[] { GameServer.Apis.INVALID_PARAMETER }, game.Session.ErrorCodes);
                    Assert.Equal(new[] { 1 }, game.User.ShareRewardsReceived);
                }
                finally
                {
                    GameServer.Apis.ShareEventShares = 0;
                    Wizard.Data.NtShareEventInfo = new NtShareEventInfo();
                }
            }
        }

        /// <summary>A share the platform reports done (code 0) is told to its listener and counted by the server.</summary>
        [Fact]
        public void ASuccessfulShareIsCountedByTheServer()
        {
            using (var game = new GameAtMyPage())
            {
                // the share object of an earlier game in this process is gone with that game
                if (!NgShareMgr.m_ngShare)
                {
                    NgShareMgr.m_ngShare = new GameObject("NgShare").AddComponent<NgShare>();
                }
                NgShareMgr share = NgShareMgr.getInstance();
                bool? shared = null;
                share.mShareCallBack = ok => shared = ok;
                share.OnShareCallBack(0, "");
                game.Settle(() => game.User.ShareCount == 1);
                Assert.True(shared);
            }
        }

        /// <summary>The contest quiz share's picture loads the player's icon with its group and releases it with the picture.</summary>
        [Fact]
        public void TheContestQuizSharePictureHoldsThePlayersIconWhileItLives()
        {
            using (var game = new GameAtMyPage())
            {
                var player = new ContestQuizzesPlayerInfo { playerName = "Player1", playerIconPic = "class_01_skin" };
                GameObject picture = (GameObject)Object.Instantiate(Resources.Load("UI/ContestQuizzes/ContestQuizzesShareUI"));
                ContestQuizzesShareUI shareUI = picture.GetComponent<ContestQuizzesShareUI>();
                shareUI.Init(new ContestQuizzesItemInfo { title = "Quiz" }, player, game.User.ViewerId);
                bool loaded = false;
                shareUI.LoadResources(() => loaded = true);
                game.RunUntil(() => loaded);
                Assert.True(Cute.Toolbox.ResourcesManager.IsLoadedAssetBundle(player.getIconLoadPath()));

                Object.Destroy(picture);
                PlayerLoop.RunFrame();
                Assert.False(Cute.Toolbox.ResourcesManager.IsLoadedAssetBundle(player.getIconLoadPath()));
            }
        }
    }
}
