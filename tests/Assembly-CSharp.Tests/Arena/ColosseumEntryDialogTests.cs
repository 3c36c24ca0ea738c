/*
 * Opens the colosseum entry on the arena page after the free entry has been spent. The paid entry
 * dialog must offer no usable ticket or rupy payment, and tapping the crystal choice must open a
 * further dialog without making an entry. Server state moves through tasks on the game's session,
 * and the UI is driven by UICamera clicks, with frames settled between steps.
 */
using UnityEngine;
using Wizard.Tests.Screens;
using Xunit;

namespace Wizard.Tests.Arena
{
    /// <summary>
    /// The colosseum's entry button once its free entry is used: its entry dialog, where the player
    /// who holds too little of all is sent to the crystals' shortage.
    /// </summary>
    public sealed class ColosseumEntryDialogTests
    {
        [Fact]
        public void APaidEntryThePlayerCannotAffordShowsTheCrystalShortage()
        {
            using (var game = new GameAtMyPage())
            {
                var myPage = new MyPageTask();
                myPage.SetParameter();
                game.Session.ConnectOk(myPage);
                Assert.True(Wizard.Data.ArenaData.ColosseumData.IsFreeEntry);
                // the free entry used on a run given up
                game.Session.ConnectOk(new ColosseumEntryInfoTask());
                var free = new ColosseumEntryTask();
                free.SetParameter(ArenaData.eARENA_PAY.Free);
                game.Session.ConnectOk(free);
                game.Session.ConnectOk(new ColosseumRetireTask());
                game.Session.ConnectOk(new ColosseumEntryInfoTask());
                Assert.False(Wizard.Data.ArenaData.ColosseumData.IsFreeEntry);

                // The static flag is set for the test and put back in finally, so later tests
                // start with it false.
                MyPageMenu.IsMyPageRequestEnd = true;
                try
                {
                    // Reads the serialized _pagePrefabArena field off the my page view prefab,
                    // then clones its ColosseumEntry (found even while inactive) and activates the
                    // clone.
                    GameObject arenaPage = PrefabBuilder.Get<GameObject>(
                        Resources.Load<GameObject>(UIManager.VIEW_PREFAB_ROOT + UIManager.ViewScene.MyPage).GetComponent<MyPageMenu>(), "_pagePrefabArena");
                    ColosseumEntry colosseum = Object.Instantiate(arenaPage.GetComponentInChildren<ColosseumEntry>(true).gameObject).GetComponent<ColosseumEntry>();
                    colosseum.gameObject.SetActive(true);
                    UIButton button = PrefabBuilder.Get<UIButton>(colosseum, "_entryButton");
                    // The click is sent only once the button has handlers, which appear after the
                    // entry has run.
                    game.Settle(() => button.onClick.Count > 0);
                    UICamera.Notify(button.gameObject, "OnClick", null);
                    UIManager ui = UIManager.GetInstance();
                    game.Settle(() => ui.NowOpenDialog != null);
                    DialogBase entry = ui.NowOpenDialog;
                    ArenaEntryDialogData content = entry.GetComponentInChildren<ArenaEntryDialogData>();
                    Assert.NotNull(entry.GetComponentInChildren<ColosseumEntryDialog>());

                    // the rupies of the box (fewer than the entry takes) and no ticket: their buttons take no taps
                    Assert.Equal(GameServer.Apis.COLOSSEUM_BOX_RUPY.ToString(), content._rupyHaveNum.text);
                    Assert.False(content._ticketButton.isEnabled);
                    Assert.False(content._rupyButton.isEnabled);
                    UICamera.Notify(content._crystalButton.gameObject, "OnClick", null);
                    game.Settle(() => ui.NowOpenDialog != entry);
                    // The dialog is known by its title label key, compared exactly as stored.
                    Assert.Equal("Shop_0023", ui.NowOpenDialog.GetTitleLabelStr());
                    // The crystal tap must not have joined a run; the one entry counted is the
                    // free one used above.
                    Assert.False(game.User.Colosseum.IsJoin);
                    Assert.Equal(1, game.User.Colosseum.Entries);
                }
                finally
                {
                    MyPageMenu.IsMyPageRequestEnd = false;
                }
            }
        }
    }
}
