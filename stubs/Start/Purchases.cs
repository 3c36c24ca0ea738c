// The start's way through the shop's purchases: a built deck's and a sleeve's purchase tapped and
// paid in rupies through the game's own dialogs (bought, or refused for the shortage), and the
// exchange screen shown with its goods.
using System;
using System.Linq;
using UnityEngine;
using Wizard;
using Wizard.Scripts.Network.Data.TaskData.BuildDeckPurchase;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>
        /// From my page: the presents received (the day's rupies); the built decks, the first one's
        /// purchase in rupies; the sleeves, the first one's purchase in rupies; the exchange screen
        /// and its goods; back to my page.
        /// </summary>
        private void Purchases(Player player)
        {
            Presents(player);
            OpenScreen(player, Footer.Kind.Shop, () => UnityEngine.Object.FindObjectOfType<MyPageItemShop>(), "_cardButton/_buyDeckButton", UIManager.ViewScene.BuildDeckPurchasePage, false);
            BuyInRupies<BuildDeckPlate>(player, "built deck", UIManager.ViewScene.BuildDeckPurchasePage);
            OpenScreen(player, Footer.Kind.Shop, () => UnityEngine.Object.FindObjectOfType<MyPageItemShop>(), "_supplyButton/_buyCardSleeveButton", UIManager.ViewScene.CardSleevePurchasePage, false);
            BuyInRupies<CardSleevePlate>(player, "sleeve", UIManager.ViewScene.CardSleevePurchasePage);
            OpenScreen(player, Footer.Kind.Shop, () => UnityEngine.Object.FindObjectOfType<MyPageItemShop>(), "_supplyButton/_buyTrade", UIManager.ViewScene.TradePage, false);
            TradeScrollItem item = null;
            Add("the exchange's goods show", () => IsAt(UIManager.ViewScene.TradePage) && (item = UnityEngine.Object.FindObjectOfType<TradeScrollItem>()) != null,
                () => { ExchangeGoods(); Back(player, UIManager.GetInstance()._Footer); });
            Add("my page", () => IsAt(UIManager.ViewScene.MyPage), () => Goods("back at my page"));
        }

        /// <summary>
        /// The screen's first product: its buy button, the rupy button of the dialog of the ways to
        /// pay, then the game's answer: the purchase's confirmation (price shown) answered buy, and
        /// the purchase told; or the shortage dialog closed. Then back.
        /// </summary>
        private void BuyInRupies<TPlate>(Player player, string what, UIManager.ViewScene scene) where TPlate : Component
        {
            TPlate plate = null;
            Add("tap on the first " + what + "'s purchase", () => IsAt(scene) && (plate = UnityEngine.Object.FindObjectsOfType<TPlate>().FirstOrDefault(p => p.gameObject.activeInHierarchy)) != null,
                () => { Goods("before the " + what); player.Tap(plate, "m_BtnBuy"); });
            BaseSelectBuyMeansDialog means = null;
            Add("tap on the rupy purchase", () => Waiting() != null && (means = Waiting().GetComponentInChildren<BaseSelectBuyMeansDialog>()) != null,
                () => { Console.WriteLine("the " + what + "'s prices: " + Prices(means)); player.Tap(means, "_buttonRupy"); });
            DialogBase answer = null;
            Add("the game answers", () => (answer = Waiting()) != null && answer.GetComponentInChildren<BaseSelectBuyMeansDialog>() == null, () =>
            {
                Console.WriteLine("dialog \"" + answer.GetTitleLabelStr() + "\": " + Text(answer));
                player.Tap(answer.transform.Find("ButtonBase/Button1"));
            });
            // a purchase is told by a dialog of its own, closed; a shortage closes with its dialog
            DialogBase told = null;
            Add(null, () => IsAt(scene) && (((told = Waiting()) != null && told != answer) || UIManager.GetInstance().NowOpenDialog == null), () =>
            {
                if (told != null && told != answer)
                {
                    Console.WriteLine("dialog \"" + told.GetTitleLabelStr() + "\": " + Text(told));
                    player.Tap(told.transform.Find("ButtonBase/Button" + (told.transform.Find("ButtonBase/Button2") != null && told.transform.Find("ButtonBase/Button2").gameObject.activeInHierarchy ? 2 : 1)));
                }
            });
            Add(null, () => IsAt(scene) && UIManager.GetInstance().NowOpenDialog == null,
                () => { Goods("after the " + what); Back(player, UIManager.GetInstance()._Footer); });
            Add(null, () => IsAt(UIManager.ViewScene.MyPage), () => { });
        }

        /// <summary>The dialog on top once it waits for input, or null.</summary>
        private static DialogBase Waiting()
        {
            DialogBase dialog = UIManager.GetInstance().NowOpenDialog;
            return dialog != null && dialog.GetNowScene() == DialogBase.DialogScene.WAIT ? dialog : null;
        }

        private static string Text(DialogBase dialog)
        {
            Transform text = dialog.transform.Find("ScrollView/DetailMsg");
            return text == null ? "" : text.GetComponent<UILabel>().text;
        }

        private static string Prices(BaseSelectBuyMeansDialog means)
        {
            return string.Join(", ", new[] { "_labelCostCrystal", "_labelCostRupy" }
                .Select(n => PrefabBuilder.Get<UILabel>(means, n)).Where(l => l != null && l.gameObject.activeInHierarchy).Select(l => l.name + " " + l.text));
        }

        /// <summary>The exchange screen's goods, as the game holds them from its answer.</summary>
        private static void ExchangeGoods()
        {
            Console.WriteLine("the exchange's goods: " + string.Join(", ", Data.Load.data._exchangeProducts.SelectMany(e => e.Value)
                .Select(p => p.product_name + " for " + p.price)));
        }
    }
}
