using System.Collections.Generic;
using System.Linq;
using GameServer;
using Wizard.Tests.Screens;
using Xunit;

namespace Wizard.Tests.Shop
{
    /// <summary>
    /// The premium pass's appeal as the battle pass opens: shown once a level the server urges it
    /// at is reached, with the premium rewards reached, and not again before the next such level.
    /// </summary>
    public sealed class BattlePassAppealTests
    {
        [Fact]
        public void TheAppealShowsOnceALevelUrgedAtIsReached()
        {
            using (var game = new GameAtMyPage())
            {
                try
                {
                    SetLevel(game, 2);
                    Assert.Equal(new[] { "×" + Apis.BATTLE_PASS_PREMIUM_RED_ETHER }, Appeal(game).GetComponentsInChildren<BattlePassAppealRewardItem>()
                        .Select(item => PrefabBuilder.Get<UILabel>(item, "_labelCount").text));
                    UIManager.GetInstance().dialogAllClear();

                    // opened again at that level: no appeal
                    SetLevel(game, 4);
                    Assert.Null(Appeal(game));

                    // the next level urged at: the appeal again, the red ether of the levels reached together
                    SetLevel(game, 5);
                    Assert.Equal(new[] { "×" + 4 * Apis.BATTLE_PASS_PREMIUM_RED_ETHER }, Appeal(game).GetComponentsInChildren<BattlePassAppealRewardItem>()
                        .Select(item => PrefabBuilder.Get<UILabel>(item, "_labelCount").text));
                    UIManager.GetInstance().dialogAllClear();
                }
                finally
                {
                    PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.PREMIUM_PASS_APPEAL_LAST_LEVEL, 0);
                    PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.PREMIUM_PASS_APPEAL_LAST_SEASON, 0);
                }
            }
        }

        [Fact]
        public void TheNextPageLaysItsRewardsOutFromTheFirstPlace()
        {
            using (var game = new GameAtMyPage())
            {
                try
                {
                    SetLevel(game, 1);
                    Wizard.BattlePass pass = game.Open<Wizard.BattlePass>(UIManager.ViewScene.BattlePass);
                    game.Settle(() => !UIManager.GetInstance().LoadingViewManager.IsEnableInSceneCenterObj());
                    UIManager.GetInstance().dialogAllClear();
                    BattlePassContents contents = PrefabBuilder.Get<BattlePassContents>(pass, "_battlePassContents");
                    UIGrid grid = PrefabBuilder.Get<UIGrid>(PrefabBuilder.Get<BattlePassUnitData>(contents, "_normalBattlePassUnitData"), "_rewardsGrid");
                    UnityEngine.Vector3 first = grid.transform.Find("Level_2").localPosition;

                    // the next page: its first level where the first page's first level was
                    UICamera.Notify(PrefabBuilder.Get<UIButton>(contents, "_nextPageButton").gameObject, "OnClick", null);
                    game.Settle(() => !PrefabBuilder.Get<bool>(contents, "_isPaging"));
                    Assert.Equal(first, grid.transform.Find("Level_9").localPosition);
                }
                finally
                {
                    PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.PREMIUM_PASS_APPEAL_LAST_LEVEL, 0);
                    PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.PREMIUM_PASS_APPEAL_LAST_SEASON, 0);
                }
            }
        }

        private static void SetLevel(GameAtMyPage game, int level)
        {
            game.User.BattlePass = new BattlePassState { SeasonId = Apis.BATTLE_PASS_SEASON_ID, Point = (level - 1) * Apis.BATTLE_PASS_POINT_PER_LEVEL, NormalReceived = new List<int>() };
        }

        /// <summary>The battle pass opened (from the present box, when it was open); the appeal it shows, or null.</summary>
        private static BattlePassAppealDialog Appeal(GameAtMyPage game)
        {
            UIManager ui = UIManager.GetInstance();
            if (ui.GetCurrentScene() == UIManager.ViewScene.BattlePass)
            {
                game.Open<Mail>(UIManager.ViewScene.Mail);
            }
            game.Open<Wizard.BattlePass>(UIManager.ViewScene.BattlePass);
            game.Settle(() => !ui.LoadingViewManager.IsEnableInSceneCenterObj());
            return ui.NowOpenDialog == null ? null : ui.NowOpenDialog.GetComponentInChildren<BattlePassAppealDialog>();
        }
    }
}
