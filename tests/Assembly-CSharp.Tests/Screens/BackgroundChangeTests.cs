using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Wizard.Tests.Screens
{
    /// <summary>My page's background change: a background the player has opened put in a slot and saved, my page's answer naming it.</summary>
    public sealed class BackgroundChangeTests
    {
        private const string BACKGROUND = "2";

        [Fact]
        public void ABackgroundAddedToTheFirstSlotIsSavedAndMyPageShowsIt()
        {
            using (var game = new GameAtMyPage())
            {
                BgModifyUI screen = game.Open<BgModifyUI>(UIManager.ViewScene.BGModify);
                List<NtBgChangeItem> slots = PrefabBuilder.Get<List<NtBgChangeItem>>(screen, "items");
                Assert.Equal(GameServer.Apis.MAIN_BACKGROUND_SLOTS, slots.Count);
                Assert.All(slots, slot => Assert.Equal(0, slot.bgId));

                // the first slot's add button: the choice of the backgrounds, the prologue's opened by the tutorial
                UICamera.Notify(slots[0].addButton, "OnClick", null);
                game.Settle(() => UIManager.GetInstance().NowOpenDialog != null);
                DialogBase dialog = UIManager.GetInstance().NowOpenDialog;
                FilteringImageSelection choice = dialog.GetComponentInChildren<FilteringImageSelection>();
                UICamera.Notify(choice.GetComponentsInChildren<FilteringImageSelectionItem>().Single(i => i.name == BACKGROUND && i.gameObject.activeInHierarchy).gameObject, "OnClick", null);
                Assert.Equal(BACKGROUND, choice.GetSelectedItemKey());
                UICamera.Notify(dialog.button1.gameObject, "OnClick", null);
                game.Settle(() => UIManager.GetInstance().NowOpenDialog == null);
                Assert.Equal(BACKGROUND, slots[0].bgId.ToString());

                // saved: the server holds the slot, and my page's answer names its background
                UICamera.Notify(PrefabBuilder.Get<GameObject>(screen, "doneBtn"), "OnClick", null);
                game.Settle(() => game.User.MainBackgrounds.Count > 0);
                Assert.Equal(int.Parse(BACKGROUND), game.User.MainBackgrounds[0][0]);
                var myPage = new MyPageTask();
                myPage.SetParameter();
                game.Session.ConnectOk(myPage);
                Assert.Equal(int.Parse(BACKGROUND), Wizard.Data.MyPage.data.customMainBgId);
                Assert.True(Wizard.Data.MyPage.data.IsExistCustomMain);
                // my page's background back to none for the tests after
                Wizard.Data.MyPage.data.customMainBgId = 0;
                Wizard.Data.MyPage.data.customMainBgmId = 0;
                Wizard.Data.MyPage.data.IsExistCustomMain = false;
            }
        }

        [Fact]
        public void MyPageShowsItsSavedBackgroundOnceWhateverTheTimesItsAnswerComes()
        {
            using (var game = new GameAtMyPage())
            {
                try
                {
                    // the first slot holds a background: my page's answer, come twice, shows it each time
                    game.Session.Server.Users.Update(game.User, u => u.MainBackgrounds.Add(new[] { int.Parse(BACKGROUND), 0 }));
                    MyPageMenu menu = game.Open<MyPageMenu>(UIManager.ViewScene.MyPage);
                    for (int answer = 0; answer < 2; answer++)
                    {
                        menu.HomeMenu.isBgLoadFinish = false;
                        menu.RefreshMyPageInfo();
                        game.Settle(() => menu.HomeMenu.isBgLoadFinish && PrefabBuilder.Get<GameObject>(menu.HomeMenu, "_ntBg") != null);
                    }

                    // one background made from the home's template, the last one
                    Transform home = menu.HomeMenu.transform;
                    GameObject template = PrefabBuilder.Get<GameObject>(menu.HomeMenu, "_ntModifyBg");
                    List<GameObject> backgrounds = Enumerable.Range(0, home.childCount).Select(i => home.GetChild(i).gameObject)
                        .Where(child => child.name == template.name && child != template).ToList();
                    Assert.Single(backgrounds);
                    Assert.Same(PrefabBuilder.Get<GameObject>(menu.HomeMenu, "_ntBg"), backgrounds[0]);
                }
                finally
                {
                    Wizard.Data.MyPage.data.customMainBgId = 0;
                    Wizard.Data.MyPage.data.customMainBgmId = 0;
                    Wizard.Data.MyPage.data.IsExistCustomMain = false;
                }
            }
        }
    }
}
