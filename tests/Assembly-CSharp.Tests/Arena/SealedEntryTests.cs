/*
 * Drives the real my-page arena button to enter Sealed. The user is given exactly the Sealed rupy
 * cost, and the load and my-page tasks bring the client up to date. A live copy of the Sealed
 * button is made from the my-page prefab's arena page. Clicks go in through UICamera.Notify, and
 * game.Settle waits for each dialog or server change. The test checks that the rupies are spent on
 * both sides and that a second click offers the resume.
 */
using UnityEngine;
using Wizard.Tests.Screens;
using Xunit;

namespace Wizard.Tests.Arena
{
    /// <summary>
    /// Sealed's entry from the arena page's button, paid in rupies the player holds through its
    /// entry and confirmation dialogs; the button then offers the run's resume.
    /// </summary>
    public sealed class SealedEntryTests
    {
        [Fact]
        public void TheEntryIsPaidInRupiesAndTheButtonThenOffersTheResume()
        {
            using (var game = new GameAtMyPage())
            {
                // Giving exactly SEALED_RUPY_COST means the payment leaves 0, and that the rupy
                // button is enabled.
                game.Session.Server.Users.Update(game.User, u => u.Rupy = GameServer.Apis.SEALED_RUPY_COST);
                var load = new LoadTask();
                load.SetParameter();
                // The load and my-page replies must come in before the entry dialog reads the
                // player's rupies and the Sealed state.
                game.Session.ConnectOk(load);
                var myPage = new MyPageTask();
                myPage.SetParameter();
                game.Session.ConnectOk(myPage);

                // The arena page comes from MyPageMenu's _pagePrefabArena field. Passing true to
                // GetComponentInChildren also finds a button that is inactive there, and
                // Instantiate gives a live copy to click.
                GameObject arenaPage = PrefabBuilder.Get<GameObject>(
                    Resources.Load<GameObject>(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.MyPage).GetComponent<MyPageMenu>(), "_pagePrefabArena");
                MyPageTransitionButtonSealed button = Object.Instantiate(arenaPage.GetComponentInChildren<MyPageTransitionButtonSealed>(true).gameObject)
                    .GetComponent<MyPageTransitionButtonSealed>();
                UICamera.Notify(PrefabBuilder.Get<UIButton>(button, "_button").gameObject, "OnClick", null);
                UIManager ui = UIManager.GetInstance();
                game.Settle(() => ui.NowOpenDialog != null);
                DialogBase entry = ui.NowOpenDialog;
                ArenaCommonEntryDialog content = entry.GetComponentInChildren<ArenaCommonEntryDialog>();
                UIButton rupy = PrefabBuilder.Get<UIButton>(content, "_rupyEntryButton");
                // An enabled collider means the rupy button takes clicks, because the player holds
                // the full cost.
                Assert.True(rupy.GetComponent<Collider>().enabled);
                UICamera.Notify(rupy.gameObject, "OnClick", null);
                // Waiting for any dialog other than the entry dialog catches the confirmation that
                // replaces it.
                game.Settle(() => ui.NowOpenDialog != entry);
                DialogBase confirm = ui.NowOpenDialog;
                Assert.NotNull(confirm.GetComponentInChildren<SealedEntryConfirmDialog>());
                UICamera.Notify(confirm.transform.Find("ButtonBase/Button1").gameObject, "OnClick", null);
                game.Settle(() => game.User.Sealed.IsJoin);
                // The server has the user joined before the last request returns, so the test
                // waits for the network to go quiet before checking the client's copies.
                game.Settle(() => !Cute.Toolbox.NetworkManager.isConnect);
                Assert.Equal(0, game.User.Rupy);
                Assert.Equal(0, PlayerStaticData.UserRupyCount);
                Assert.True(Wizard.Data.ArenaData.SealedData.IsJoin);

                // my page again: the run under way is resumed, not entered anew
                game.Session.ConnectOk(myPage);
                UICamera.Notify(PrefabBuilder.Get<UIButton>(button, "_button").gameObject, "OnClick", null);
                game.Settle(() => ui.NowOpenDialog != null && ui.NowOpenDialog.GetTitleLabelStr() == "Sealed_Resume_0001");
            }
        }
    }
}
