using System.Linq;
using UnityEngine;
using Wizard.Tests.Screens;
using Xunit;

namespace Wizard.Tests.Shop
{
    /// <summary>The shop's leader skin page: a skin bought with the rupies the player holds, then set as its class's leader skin.</summary>
    public sealed class LeaderSkinTests
    {
        private const int CLASS_ID = 2;
        private const int SKIN_ID = 201;
        private const int SKIN_RUPIES = 100;

        private static void Tap(GameObject target)
        {
            UICamera.Notify(target, "OnClick", null);
        }

        [Fact]
        public void ASkinBoughtInRupiesIsOwnedAndSetAsItsClasssLeaderSkin()
        {
            using (var game = new GameAtMyPage())
            {
                game.Session.Server.Users.Update(game.User, u => u.Rupy = SKIN_RUPIES);
                var load = new LoadTask();
                load.SetParameter();
                game.Session.ConnectOk(load);
                UIManager ui = UIManager.GetInstance();
                var page = game.Open<ClassSkinPurchasePage>(UIManager.ViewScene.ClassSkinPurchasePage);

                // the class's button shows its skins; the skin tapped shows its detail, not owned
                Tap(PrefabBuilder.Get<UIButton[]>(page, "_classButtons")[CLASS_ID - 1].gameObject);
                NtSkinSelectListItem item = null;
                game.Settle(() => page.ClassId == CLASS_ID && (item = page.SkinSelect.gridPage2.GetComponentsInChildren<NtSkinSelectListItem>()
                    .FirstOrDefault(i => i.Item != null && i.Item.SkinID == SKIN_ID.ToString())) != null);
                Tap(item.gameObject);
                Assert.Equal(SKIN_ID, page.SkinSelect.CurSkinID);
                Assert.True(page.SkinSelect.ContainerBuy.activeInHierarchy);

                // bought in rupies through the dialog of the ways to pay and the purchase's confirmation
                Tap(page.SkinSelect.BtnBuy);
                game.Settle(() => ui.NowOpenDialog != null);
                DialogBase means = ui.NowOpenDialog;
                Tap(PrefabBuilder.Get<UIButton>(means.GetComponentInChildren<BaseSelectBuyMeansDialog>(), "_buttonRupy").gameObject);
                game.Settle(() => ui.NowOpenDialog != null && ui.NowOpenDialog != means);
                Tap(ui.NowOpenDialog.button1.gameObject);
                game.Settle(() => ui.NowOpenDialog == null && page.SkinSelect.ContainerChange.activeInHierarchy);
                Assert.Equal(0, game.User.Rupy);
                Assert.Contains(SKIN_ID, game.User.LeaderSkins);
                Assert.True(GameMgr.GetIns().GetDataMgr().GetCharaPrmBySkinId(SKIN_ID).IsAcquired);

                // set: the class's leader skin, on the server and in the class's data
                Tap(page.SkinSelect.BtnSwitch);
                game.Settle(() => GameMgr.GetIns().GetDataMgr().GetClassPrm(CLASS_ID).skin_id == SKIN_ID);
                Assert.Equal(SKIN_ID, game.User.Classes[CLASS_ID].LeaderSkinId);
            }
        }
    }
}
