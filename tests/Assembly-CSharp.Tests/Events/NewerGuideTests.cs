/*
 * Tests the newer guide offered on my page. A new player loads my page and is offered the
 * nt_newer_guide banner. The test builds the guide from the prefab that the banner list
 * references, checks its two missions, opens the story mission's picture guide and the deck
 * mission's step, and follows that step to the deck page. A player who has built a deck and
 * finished story 1 is not offered the guide, and isNewerTutorial is false for it.
 */
using System.Linq;
using UnityEngine;
using Wizard.Tests.Screens;
using Xunit;
using Zenvalor;

namespace Wizard.Tests.Events
{
    /// <summary>My page's newer guide: its banner while its missions are not done, its missions, and a mission's guide.</summary>
    public sealed class NewerGuideTests
    {
        /// <summary>
        /// The banner is found by its Click value in the list loaded for my page.
        /// </summary>
        private static bool GuideBannerOffered()
        {
            return Wizard.Data.Load.data._myPageBannerList.Any(banner => banner.Click == "nt_newer_guide");
        }

        /// <summary>
        /// The banner list and the MyPage data are only filled in after MyPageTask returns.
        /// </summary>
        private static void LoadMyPage(GameAtMyPage game)
        {
            var myPage = new MyPageTask();
            myPage.SetParameter();
            game.Session.ConnectOk(myPage);
        }

        [Fact]
        public void ANewPlayersGuideListsItsMissionsAndAMissionsGuideLeadsToItsScreen()
        {
            using (var game = new GameAtMyPage())
            {
                LoadMyPage(game);
                Assert.True(GuideBannerOffered());

                // the guide as its banner opens it
                UIManager ui = UIManager.GetInstance();
                // Reads the MyPage view prefab from Resources, then takes its home page prefab, so
                // the guide prefab comes from where the banner list holds it.
                GameObject home = PrefabBuilder.Get<GameObject>(
                    Resources.Load<GameObject>(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.MyPage).GetComponent<MyPageMenu>(), "_pagePrefabHome");
                NtBannerList banners = PrefabBuilder.Get<NtMyPageBannerListWrap>(home.GetComponent<MyPageItemHome>(), "_bannerList").ntBannerList;
                // The guide is put under a dialog of its own, so later checks can tell when
                // another dialog opens over it.
                DialogBase guideDialog = ui.CreateDialogClose(false);
                NGUITools.AddChild(guideDialog.gameObject, PrefabBuilder.Get<GameObject>(banners, "ntNewerGuidePrefab"));
                NtNewerGuideItem[] missions = null;
                // Items appear only after the guide loads its missions, so Settle polls for active
                // ones.
                game.Settle(() => (missions = guideDialog.GetComponentsInChildren<NtNewerGuideItem>().Where(item => item.gameObject.activeInHierarchy).ToArray()).Length > 0);
                // Neither mission is done, so each gauge reads 0/1.
                Assert.Equal(new[] { "0/1", "0/1" }, missions.Select(item => PrefabBuilder.Get<UILabel>(item, "gaugeText").text));

                // the story's mission has a picture guide: its description over its steps
                UICamera.Notify(PrefabBuilder.Get<UIButton>(missions[1], "guideBtn").gameObject, "OnClick", null);
                DialogTaskGuide2 pictureGuide = null;
                // Waits until a different dialog is open and its picture guide has built its
                // steps.
                game.Settle(() => ui.NowOpenDialog != guideDialog && (pictureGuide = ui.NowOpenDialog.GetComponentInChildren<DialogTaskGuide2>()) != null
                    && pictureGuide.GetComponentsInChildren<DialogTaskItem2>().Length > 0);
                Assert.Equal("The story's chapters are played from the solo play page", PrefabBuilder.Get<UILabel>(pictureGuide, "_txtDesc").text);
                Assert.Equal("Open the story", PrefabBuilder.Get<UILabel>(pictureGuide.GetComponentInChildren<DialogTaskItem2>(), "_titleLabel").text);
                // Closing it must bring the guide dialog back before the other mission's guide is
                // opened.
                ui.NowOpenDialog.CloseWithoutSelect();
                game.Settle(() => ui.NowOpenDialog == guideDialog);

                UICamera.Notify(PrefabBuilder.Get<UIButton>(missions[0], "guideBtn").gameObject, "OnClick", null);
                DialogTaskItem1 step = null;
                // The deck mission's guide is a single step, DialogTaskItem1, not a picture guide.
                game.Settle(() => ui.NowOpenDialog != guideDialog && (step = ui.NowOpenDialog.GetComponentInChildren<DialogTaskItem1>()) != null);
                Assert.Equal("Open the deck page", PrefabBuilder.Get<UILabel>(step, "_titleLabel").text);
                UICamera.Notify(PrefabBuilder.Get<UIButton>(step, "_forwardButton").gameObject, "OnClick", null);
                // The step's forward button leads to the deck page scene.
                game.Settle(() => ui.GetCurrentScene() == UIManager.ViewScene.NtDeckPage);
            }
        }

        [Fact]
        public void APlayerWhoHasDoneTheGuidesMissionsIsNoLongerOfferedIt()
        {
            using (var game = new GameAtMyPage())
            {
                game.Session.Server.Users.Update(game.User, u =>
                {
                    // The deck and the finished story 1 complete the two missions checked in the
                    // first test.
                    u.Decks.Add(new GameServer.Deck { DeckNo = 1, ClassId = 1, Name = "Deck" });
                    u.StoriesFinished.Add(1);
                });

                LoadMyPage(game);

                Assert.False(GuideBannerOffered());
                // isNewerTutorial is false for a player with both missions done.
                Assert.False(Wizard.Data.MyPage.data.isNewerTutorial);
            }
        }
    }
}
