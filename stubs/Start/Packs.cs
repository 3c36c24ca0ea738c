// The start's way through a new player's goods: the presents received, a card pack bought with
// rupies and opened, a spare card destructed for red ether and a card crafted with it, and the
// select-skin pack's purchase to confirm.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>The spare copies destructed at most for a craft (a card of the lowest rarity's craft takes five of its destructs).</summary>
        private const int DESTRUCT_MAX = 5;

        /// <summary>The most packs bought at once (the number's choice goes up to ten).</summary>
        private const int PACKS_MAX = 10;

        /// <summary>The crystals the new player starts with (a server stand-in setting): the ten packs of the select-skin pack.</summary>
        private const int SELECT_SKIN_PACK_CRYSTALS = 3000;

        /// <summary>
        /// From my page: the present box, its presents received (the day's login bonus); the card
        /// packs, a pack bought with rupies through the game's confirmation and opened to its
        /// cards; the card list, spare cards destructed until the red ether pays for a card crafted; back to my page;
        /// the select-skin pack's choice of cards and its purchase's confirmation (the player starting with the crystals it costs).
        /// </summary>
        private void Packs(Player player)
        {
            GameServer.Apis.NewUserCrystals = SELECT_SKIN_PACK_CRYSTALS;
            Presents(player);
            OpenPack(player);
            MakeCards(player);
            SelectSkinPack(player);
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
        /// a pack bought with rupies (its number, the most the rupies pay when most is set, then
        /// the purchase's confirmation), the pack's box touched, the pack's cards shown and left by
        /// the opening's OK button, and back once the screen shows its packs again (with most, the
        /// way stays on the screen once the opening has ended).
        /// </summary>
        private void OpenPack(Player player, bool most = false)
        {
            OpenScreen(player, Footer.Kind.Shop, () => UnityEngine.Object.FindObjectOfType<MyPageItemShop>(), "_cardButton/_buyCardPackButton", UIManager.ViewScene.Gacha, false);
            UIToggle autoOpen = null;
            Add("tap on the automatic opening", () => IsAt(UIManager.ViewScene.Gacha) && (autoOpen = PrefabBuilder.Get<UIToggle>(Gacha(), "_skipToggleBtn")).gameObject.activeInHierarchy,
                () => { if (!autoOpen.value) { player.Tap(autoOpen.transform); } });
            BuyPack(player, () => autoOpen.value, most);
            UIButton ok = null;
            Add("the pack's cards show: tap on OK", () => (ok = PrefabBuilder.Get<UIButton>(Opening(), "OkBtn")).gameObject.activeInHierarchy && ok.isEnabled,
                () => { PackCards(); player.Tap(ok); });
            // the further cards show in turn, left by the same button
            for (int i = 1; most && i < PACKS_MAX; i++)
            {
                // the opening shows its cards (animCnt 8) until the button is tapped
                Func<bool> shown = () => Gacha().IsDuringPackOpen && PrefabBuilder.Get<int>(Opening(), "animCnt") == 8 && ok.gameObject.activeInHierarchy && ok.isEnabled;
                Add(null, () => !Gacha().IsDuringPackOpen || shown(),
                    () => { if (shown()) { Console.WriteLine("the next cards show: tap on OK"); player.Tap(ok); } });
            }
            // the screen is dark from the opening's end until its packs show again
            Add(null, () => IsAt(UIManager.ViewScene.Gacha) && !Gacha().IsDuringPackOpen && PrefabBuilder.Get<object>(Gacha(), "_packOpenData") == null
                && !UIManager.GetInstance().NtIsHasBlackFade() && (most || UIManager.GetInstance().NowOpenDialog == null),
                () => { Goods("pack opened"); if (!most) { Back(player, UIManager.GetInstance()._Footer); } });
        }

        /// <summary>
        /// A pack bought with rupies once ready and the screen's purchase shows: its number (the
        /// most the rupies pay when most is set), then the purchase's confirmation; the pack's box
        /// touched once the opening shows it.
        /// </summary>
        private void BuyPack(Player player, Func<bool> ready, bool most)
        {
            UIButton buy = null;
            Add("tap on the pack's rupy purchase", () => ready() && (buy = RupyPurchase()) != null,
                () => player.Tap(buy));
            GachaSelectBuyNumPopup number = null;
            Func<bool> numberShows = () => UIManager.GetInstance().NowOpenDialog != null && UIManager.GetInstance().NowOpenDialog.GetNowScene() == DialogBase.DialogScene.WAIT
                && (number = UIManager.GetInstance().NowOpenDialog.GetComponentInChildren<GachaSelectBuyNumPopup>()) != null;
            if (most)
            {
                Add("tap on the most packs", numberShows, () => player.Tap(number, "_buttonMax"));
                Add("tap on the number's purchase", () => true, () => player.Tap(number, "_buttonPurchase"));
            }
            else
            {
                Add("tap on the number's purchase", numberShows, () => player.Tap(number, "_buttonPurchase"));
            }
            // the purchase's confirmation is answered by the player (Dia_BuyCard_001_Title)
            Add("the pack's box shows: touch it", () => Gacha() != null && Gacha().IsDuringPackOpen && PrefabBuilder.Get<NguiObjs>(Opening(), "TouchObj").gameObject.activeInHierarchy,
                () => { Goods("pack bought"); Input.SetMouseButton(0, true); });
            Add(null, () => true, () => Input.SetMouseButton(0, false));
        }

        /// <summary>The card pack screen's opening.</summary>
        private static CardPackManager Opening()
        {
            return PrefabBuilder.Get<CardPackManager>(Gacha(), "_cardPackManager");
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

        /// <summary>
        /// The card list from the card page (after the deck page it guides a new player to): a
        /// card the player has spare (the most red ether of the cards held in more than one copy,
        /// a copy a deck cannot hold first) tapped, a copy destructed from its detail for red
        /// ether; then, if the red ether is enough, a card crafted (of those held fewest, the
        /// dearest the ether pays for); and back to my page.
        /// </summary>
        private void MakeCards(Player player)
        {
            // a new player's card page guides to the deck page first, the card list comes after it
            OpenScreen(player, Footer.Kind.Card, () => UnityEngine.Object.FindObjectOfType<NtMyPageItemCard>(), "_deckButton", UIManager.ViewScene.NtDeckPage);
            OpenScreen(player, Footer.Kind.Card, () => UnityEngine.Object.FindObjectOfType<NtMyPageItemCard>(), "_cardListButton", UIManager.ViewScene.CardAllList, false);
            // spare copies destructed one at a time until the red ether pays for a card to craft
            for (int i = 0; i < DESTRUCT_MAX; i++)
            {
                CardAction(player, "destruct", () => CardToCraft() != null ? null : ListCards()
                    .Where(c => Owned(c.CardId) > 1 && Param(c.CardId).GetRedEther > 0 && !Param(c.CardId).IsNotCraftDestruct)
                    .OrderByDescending(c => Owned(c.CardId) > SAME_CARD_MAX).ThenByDescending(c => Param(c.CardId).GetRedEther).FirstOrDefault(),
                    "_liquefyButton", () => PlayerStaticData.UserRedEtherCount, i == 0);
            }
            CardAction(player, "craft", CardToCraft, "_createButton", () => -PlayerStaticData.UserRedEtherCount);
            Add(null, () => IsAt(UIManager.ViewScene.CardAllList), () => Back(player, UIManager.GetInstance()._Footer));
            Add("my page", () => IsAt(UIManager.ViewScene.MyPage), () => Goods("back at my page"));
        }

        /// <summary>
        /// The card chosen, if any, tapped in the list; its detail's craft panel button; the
        /// dialog answered by the player (Card_0080, Card_0081); the red ether's change awaited
        /// (gained grows), and the detail closed by its return button.
        /// </summary>
        private void CardAction(Player player, string what, Func<Wizard.CardListTemplate> choose, string button, Func<int> gained, bool tellNone = true)
        {
            Wizard.CardListTemplate card = null;
            int before = 0;
            Add(null, () => IsAt(UIManager.ViewScene.CardAllList) && ListCards().Any(), () =>
            {
                card = choose();
                if (card == null)
                {
                    if (tellNone)
                    {
                        Console.WriteLine("no card of the list to " + what);
                    }
                    return;
                }
                Console.WriteLine("tap on " + Param(card.CardId).CardName + " (" + Owned(card.CardId) + " held) to " + what + " it");
                player.PressAndTap(card.transform);
            });
            CardDetailUI detail = null;
            UIButton tapped = null;
            Add(null, () => card == null || (detail = CardDetail()) != null && detail.gameObject.activeInHierarchy && detail.IsEnableShowDetail
                && (tapped = PrefabBuilder.Get<UIButton>(PrefabBuilder.Get<CardCraftPanel>(detail, "_craftPanel"), button)).gameObject.activeInHierarchy && tapped.isEnabled,
                () =>
                {
                    if (card != null)
                    {
                        Console.WriteLine("the card's detail: tap on " + what);
                        before = gained();
                        player.Tap(tapped);
                    }
                });
            Add(null, () => card == null || gained() > before && UIManager.GetInstance().NowOpenDialog == null && !PrefabBuilder.Get<bool>(detail, "isAnimation"),
                () =>
                {
                    if (card != null)
                    {
                        Goods(what + " done, " + Param(card.CardId).CardName + " held " + Owned(card.CardId));
                        player.Tap(PrefabBuilder.Get<GameObject>(detail, "ReturnButton").transform);
                    }
                });
            Add(null, () => card == null || !detail.gameObject.activeSelf);
        }

        /// <summary>Of the cards the list shows held fewer than a deck may take, the one held fewest (the dearest) the red ether pays for.</summary>
        private static Wizard.CardListTemplate CardToCraft()
        {
            return ListCards()
                .Where(c => Owned(c.CardId) < SAME_CARD_MAX && !Param(c.CardId).IsFoil && !Param(c.CardId).IsNotCraftDestruct
                    && Param(c.CardId).UseRedEther > 0 && Param(c.CardId).UseRedEther <= PlayerStaticData.UserRedEtherCount)
                .OrderBy(c => Owned(c.CardId)).ThenByDescending(c => Param(c.CardId).UseRedEther).FirstOrDefault();
        }

        /// <summary>The cards the card list shows.</summary>
        private static IEnumerable<Wizard.CardListTemplate> ListCards()
        {
            UIBase list = UIManager.GetInstance().GetUIBase(UIManager.ViewScene.CardAllList);
            return list == null ? Enumerable.Empty<Wizard.CardListTemplate>()
                : PrefabBuilder.Get<Component>(list, "AllCardGrid").GetComponentsInChildren<Wizard.CardListTemplate>().Where(c => c.gameObject.activeInHierarchy);
        }

        private static CardDetailUI CardDetail()
        {
            return PrefabBuilder.Get<CardDetailUI>(UIManager.GetInstance().GetUIBase(UIManager.ViewScene.CardAllList), "CardDetail");
        }

        private static CardParameter Param(int cardId)
        {
            return CardMaster.GetInstance().GetCardParameterFromId(cardId);
        }

        private static int Owned(int cardId)
        {
            return GameMgr.GetIns().GetDataMgr().GetPossessionCardNum(cardId, false);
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
            // the screen's layout gives the button its purchase once the packs show
            return button != null && button.gameObject.activeInHierarchy && button.isEnabled && button.onClick.Count > 0 ? button : null;
        }

        private static GachaUI Gacha()
        {
            return UIManager.GetInstance().GetUIBase(UIManager.ViewScene.Gacha) as GachaUI;
        }

        /// <summary>The player's goods as the client holds them.</summary>
        private static void Goods(string when)
        {
            Dictionary<int, int> cards = GameMgr.GetIns().GetDataMgr().GetUserOwnCardData(false);
            Console.WriteLine("goods " + when + ": rupies " + PlayerStaticData.UserRupyCount + ", red ether " + PlayerStaticData.UserRedEtherCount
                + ", cards " + cards.Values.Sum() + " (" + cards.Count(c => c.Value > 0) + " kinds)");
        }
    }
}
