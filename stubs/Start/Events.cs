// The start's way through the game's own notices around the title and my page: what the title's
// login queue and anti-addiction check were answered, and a card's craft with too little red
// ether, whose ways to get it are listed and one taken, to the missions.
using System;
using System.Linq;
using NtAas;
using UnityEngine;
using Wizard;
using Zenvalor;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>The jump the ways to get red ether offer to the missions.</summary>
        private const int JUMP_TO_MISSIONS = 10005;

        /// <summary>The copies of a card held below which it may be crafted.</summary>
        private const int CRAFT_HELD_MAX = 3;

        /// <summary>
        /// The login queue's and the anti-addiction check's answers told; then the card list's
        /// card the player cannot pay for, its craft, the ways to get red ether listed, the way to
        /// the missions taken, and back to my page.
        /// </summary>
        private void Events(Player player)
        {
            Add("the title's login queue and anti-addiction check", () => IsAt(UIManager.ViewScene.MyPage), () =>
            {
                LoginQueueManager queue = LoginQueueManager.Current;
                Console.WriteLine("login queue: " + (queue == null ? "not asked" : queue.IsCanceled ? "left" : "let in (" + queue.m_QueueResult + ")"));
                NtAasManager aas = NtAasManager.GetInstance();
                Console.WriteLine("anti-addiction check: " + (!aas.IsAAsFlagOpen() ? "off" : aas.AASInfo == null ? "no answer"
                    : (aas.IsNeedAasControl() ? aas.AASInfo.online_time_left + " s of play left today" : "no limit for the account")
                        + ", " + aas.AASInfo.online_time_sum + " min played today"));
            });

            // a new player's card page guides to the deck page first, the card list comes after it
            OpenScreen(player, Footer.Kind.Card, () => UnityEngine.Object.FindObjectOfType<NtMyPageItemCard>(), "_deckButton", UIManager.ViewScene.NtDeckPage);
            OpenScreen(player, Footer.Kind.Card, () => UnityEngine.Object.FindObjectOfType<NtMyPageItemCard>(), "_cardListButton", UIManager.ViewScene.CardAllList, false);
            Wizard.CardListTemplate card = null;
            Add(null, () => (card = DearCard()) != null, () =>
            {
                CardParameter param = CardMaster.GetInstance().GetCardParameterFromId(card.CardId);
                Console.WriteLine("tap on " + param.CardName + " (crafted for " + param.UseRedEther + " red ether, " + PlayerStaticData.UserRedEtherCount + " held)");
                player.PressAndTap(card.transform);
            });
            UIButton craft = null;
            Add("the card's detail: tap on craft", () => (craft = CraftButton()) != null, () => player.Tap(craft));
            NtJumpDialogTips tips = null;
            Add("the ways to get red ether", () => (tips = JumpTips()) != null && JumpItems(tips).Length > 0, () =>
            {
                foreach (NtJumpItem item in JumpItems(tips))
                {
                    Console.WriteLine("  " + PrefabBuilder.Get<UILabel>(item, "_titleLabel").text
                        + (PrefabBuilder.Get<UIButton>(item, "_forwardButton").gameObject.activeSelf ? " [" + PrefabBuilder.Get<UILabel>(item, "_buttonLabel").text + "]" : ""));
                }
                NtJumpItem missions = JumpItems(tips).First(item => PrefabBuilder.Get<ZenvalorJumpTipsData>(item, "mCurData").jump_id == JUMP_TO_MISSIONS);
                player.Tap(PrefabBuilder.Get<UIButton>(missions, "_forwardButton"));
            });
            Add("the missions show", () => IsAt(UIManager.ViewScene.Mission) && UIManager.GetInstance().NowOpenDialog == null,
                () => Back(player, UIManager.GetInstance()._Footer));
            Add("my page", () => IsAt(UIManager.ViewScene.MyPage));
        }

        /// <summary>A card of the card list the player may craft but whose red ether it lacks.</summary>
        private static Wizard.CardListTemplate DearCard()
        {
            UIBase list = UIManager.GetInstance().GetUIBase(UIManager.ViewScene.CardAllList);
            if (list == null || !IsAt(UIManager.ViewScene.CardAllList))
            {
                return null;
            }
            return PrefabBuilder.Get<Component>(list, "AllCardGrid").GetComponentsInChildren<Wizard.CardListTemplate>()
                .Where(c => c.gameObject.activeInHierarchy)
                .FirstOrDefault(c =>
                {
                    CardParameter param = CardMaster.GetInstance().GetCardParameterFromId(c.CardId);
                    return !param.IsFoil && !param.IsNotCraftDestruct && param.UseRedEther > PlayerStaticData.UserRedEtherCount
                        && GameMgr.GetIns().GetDataMgr().GetPossessionCardNum(c.CardId, false) < CRAFT_HELD_MAX;
                });
        }

        /// <summary>The card detail's craft button, once it shows and may be tapped.</summary>
        private static UIButton CraftButton()
        {
            CardDetailUI detail = PrefabBuilder.Get<CardDetailUI>(UIManager.GetInstance().GetUIBase(UIManager.ViewScene.CardAllList), "CardDetail");
            if (detail == null || !detail.gameObject.activeInHierarchy || !detail.IsEnableShowDetail)
            {
                return null;
            }
            UIButton craft = PrefabBuilder.Get<UIButton>(PrefabBuilder.Get<CardCraftPanel>(detail, "_craftPanel"), "_createButton");
            return craft.gameObject.activeInHierarchy && craft.isEnabled ? craft : null;
        }

        /// <summary>The ways to get what the player lacks, once their dialog waits for input.</summary>
        private static NtJumpDialogTips JumpTips()
        {
            DialogBase dialog = UIManager.GetInstance().NowOpenDialog;
            return dialog != null && dialog.GetNowScene() == DialogBase.DialogScene.WAIT ? dialog.GetComponentInChildren<NtJumpDialogTips>() : null;
        }

        private static NtJumpItem[] JumpItems(NtJumpDialogTips tips)
        {
            return tips.GetComponentsInChildren<NtJumpItem>().Where(item => item.gameObject.activeInHierarchy).ToArray();
        }
    }
}
