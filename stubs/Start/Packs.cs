// The start's way through a new player's goods: the presents received, a card pack bought with
// rupies and opened, a spare card destructed for red ether and a card crafted with it.
using System;
using System.Collections.Generic;
using UnityEngine;
using Wizard;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>
        /// From my page: the present box, its presents received (the day's login bonus); the card
        /// packs, a pack bought with rupies through the game's confirmation and opened to its
        /// cards; the card list, a spare card destructed and a card crafted; back to my page.
        /// </summary>
        private void Packs(Player player)
        {
            Presents(player);
            OpenPack(player);
        }

        /// <summary>The present box opened by my page's present button, every present received, and back.</summary>
        private void Presents(Player player)
        {
            OpenScreen(player, Footer.Kind.Home, () => MyPageMenu.Instance.HomeMenu, "_giftButton", UIManager.ViewScene.Mail, false);
            Mail mail = null;
            Add("tap on receive all", () => (mail = UIManager.GetInstance().GetUIBase(UIManager.ViewScene.Mail) as Mail) != null
                && PrefabBuilder.Get<UIButton>(mail, "_receiveAllButton").isEnabled,
                () => { Goods("before the presents"); player.Tap(mail, "_receiveAllButton"); });
            Add(null, () => IsAt(UIManager.ViewScene.Mail) && UIManager.GetInstance().NowOpenDialog == null,
                () => { Goods("presents received"); Back(player, UIManager.GetInstance()._Footer); });
        }

        /// <summary>
        /// The card packs from the shop page: the screen's automatic opening of the cards chosen,
        /// a pack bought with rupies (its number, then the purchase's confirmation), the pack's
        /// box touched, the pack's cards shown and left by the opening's OK button, and back once the
        /// screen shows its packs again.
        /// </summary>
        private void OpenPack(Player player)
        {
            OpenScreen(player, Footer.Kind.Shop, () => UnityEngine.Object.FindObjectOfType<MyPageItemShop>(), "_cardButton/_buyCardPackButton", UIManager.ViewScene.Gacha, false);
            UIToggle autoOpen = null;
            Add("tap on the automatic opening", () => IsAt(UIManager.ViewScene.Gacha) && (autoOpen = PrefabBuilder.Get<UIToggle>(Gacha(), "_skipToggleBtn")).gameObject.activeInHierarchy,
                () => { if (!autoOpen.value) { player.Tap(autoOpen.transform); } });
            UIButton buy = null;
            Add("tap on the pack's rupy purchase", () => autoOpen.value && (buy = RupyPurchase()) != null,
                () => player.Tap(buy));
            GachaSelectBuyNumPopup number = null;
            Add("tap on the number's purchase", () => UIManager.GetInstance().NowOpenDialog != null && UIManager.GetInstance().NowOpenDialog.GetNowScene() == DialogBase.DialogScene.WAIT
                && (number = UIManager.GetInstance().NowOpenDialog.GetComponentInChildren<GachaSelectBuyNumPopup>()) != null,
                () => player.Tap(number, "_buttonPurchase"));
            // the purchase's confirmation is answered by the player (Dia_BuyCard_001_Title)
            CardPackManager opening = null;
            Add("the pack's box shows: touch it", () => Gacha() != null && Gacha().IsDuringPackOpen
                && PrefabBuilder.Get<NguiObjs>(opening = PrefabBuilder.Get<CardPackManager>(Gacha(), "_cardPackManager"), "TouchObj").gameObject.activeInHierarchy,
                () => { Goods("pack bought"); Input.SetMouseButton(0, true); });
            UIButton ok = null;
            Add(null, () => true, () => Input.SetMouseButton(0, false));
            Add("the pack's cards show: tap on OK", () => (ok = PrefabBuilder.Get<UIButton>(opening, "OkBtn")).gameObject.activeInHierarchy && ok.isEnabled,
                () => { PackCards(); player.Tap(ok); });
            Add(null, () => IsAt(UIManager.ViewScene.Gacha) && !Gacha().IsDuringPackOpen && PrefabBuilder.Get<object>(Gacha(), "_packOpenData") == null
                && UIManager.GetInstance().NowOpenDialog == null,
                () => { Goods("pack opened"); Back(player, UIManager.GetInstance()._Footer); });
        }

        /// <summary>The cards the pack opening shows.</summary>
        private static void PackCards()
        {
            List<string> cards = new List<string>();
            foreach (CardPack card in Data.PackOpen.data.pack_list)
            {
                cards.Add(CardMaster.GetInstance().GetCardParameterFromId(card.card_id).CardName + " (rarity " + card.rarity + ")");
            }
            Console.WriteLine("the pack's cards: " + string.Join(", ", cards));
        }

        /// <summary>The card pack screen's purchase with rupies, once it shows and may be tapped.</summary>
        private static UIButton RupyPurchase()
        {
            GachaUI gacha = Gacha();
            if (gacha == null)
            {
                return null;
            }
            GachaLayoutPurchaseButton layout = PrefabBuilder.Get<GachaLayoutPurchaseButton>(PrefabBuilder.Get<GachaPackAreaLayout>(gacha, "_packAreaLayout"), "_layoutPurchaseRupyButton");
            UIButton button = layout == null ? null : layout._purchaseButton;
            return button != null && button.gameObject.activeInHierarchy && button.isEnabled ? button : null;
        }

        private static GachaUI Gacha()
        {
            return UIManager.GetInstance().GetUIBase(UIManager.ViewScene.Gacha) as GachaUI;
        }

        /// <summary>The player's goods as the client holds them.</summary>
        private static void Goods(string when)
        {
            Console.WriteLine("goods " + when + ": rupies " + PlayerStaticData.UserRupyCount + ", red ether " + PlayerStaticData.UserRedEtherCount
                + ", cards " + GameMgr.GetIns().GetDataMgr().GetUserOwnCardData(false).Count);
        }
    }
}
