// The start's way through a new player's tutorial, from the title on: the prologue, then the
// tutorial's chapters on their map, each chapter's summary, its scenario and its tutorial battle,
// played as the tutorial directs (BattlePlay.cs) to its win, and the map again with the next
// chapter open; then my page's tutorial: the presents, and a card pack bought and opened, to my
// page with the tutorial done. Each tutorial step the server stand-in records is printed.
using System.Linq;
using UnityEngine;
using Wizard;
using Wizard.Battle.Phase;
using Wizard.Battle.Tutorial;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>The tutorial's chapters, each ending in a tutorial battle.</summary>
        private const int TUTORIAL_CHAPTERS = 3;

        /// <summary>A new player's tutorial from the title (the way "tutorial"): its prologue, its chapters' battles, and on to my page.</summary>
        private void Tutorial(Player player)
        {
            FromTitle = true;
            GameServer.Apis.TutorialStepRecorded += (viewerId, step) => System.Console.WriteLine("the server records tutorial step " + step + " of viewer " + viewerId);
            TapUntil(player, "the prologue", UIManager.ViewScene.Prologue, UIManager.ViewScene.AreaSelect,
                () => PrefabBuilder.Get<Component>(UIManager.GetInstance().GetUIBase(UIManager.ViewScene.Prologue), "BgArea").transform);
            for (int chapter = 1; chapter <= TUTORIAL_CHAPTERS; chapter++)
            {
                TutorialChapter(player, chapter);
            }
            // the last battle's rewards pop-up, whose button leads to the tutorial's last scenario
            DialogBase rewards = null;
            Add("the tutorial's rewards pop-up: close", () => (rewards = UIManager.GetInstance().NowOpenDialog) != null && rewards.GetNowScene() == DialogBase.DialogScene.WAIT,
                () => player.Tap(rewards.transform.Find("ButtonBase/Button1")));
            TapUntil(player, "the last scenario", UIManager.ViewScene.Scenario, UIManager.ViewScene.MyPage, ScenarioMessage);
            // my page leads to the present box: its dialog's OK, the presents received
            TutorialDialogOnMyPage(player);
            Presents(player);
            // my page again: the guide to the presents once more and the guide to the shop, each closed by its OK
            TutorialDialogOnMyPage(player);
            TutorialDialogOnMyPage(player);
            // the shop's card packs: their tutorial dialog's OK, a pack bought with the presents'
            // rupies (which ends the tutorial), its box touched, its opening skipped to the cards
            // drawn, closed; the tutorial's last guide, and back to my page
            OpenScreen(player, Footer.Kind.Shop, () => UnityEngine.Object.FindObjectOfType<MyPageItemShop>(), "_cardButton/_buyCardPackButton", UIManager.ViewScene.Gacha, false);
            DialogBase packs = null;
            Add("the card packs' tutorial dialog: OK", () => IsAt(UIManager.ViewScene.Gacha) && (packs = UIManager.GetInstance().NowOpenDialog) != null && packs.GetNowScene() == DialogBase.DialogScene.WAIT,
                () => player.Tap(packs.transform.Find("ButtonBase/Button1")));
            BuyPack(player, () => UIManager.GetInstance().NowOpenDialog == null, false);
            Add("the pack's cards laid out: tap on skip", () => PrefabBuilder.Get<int>(Opening(), "animCnt") == 6 && PrefabBuilder.Get<UIButton>(Opening(), "SkipBtn").gameObject.activeInHierarchy,
                () => player.Tap(PrefabBuilder.Get<UIButton>(Opening(), "SkipBtn")));
            DialogBase drawn = null;
            Add("the pack's cards drawn: close", () => (drawn = UIManager.GetInstance().NowOpenDialog) != null && drawn.GetNowScene() == DialogBase.DialogScene.WAIT
                && drawn.GetComponentInChildren<GachaResultBuyCardPackDialog>() != null,
                () => { PackCards(); player.Tap(drawn.transform.Find("ButtonBase/Button1")); });
            Add(null, () => IsAt(UIManager.ViewScene.Gacha) && !Gacha().IsDuringPackOpen && UIManager.GetInstance().NowOpenDialog == null && !UIManager.GetInstance().IsActiveFirstTips(),
                () => { Goods("pack opened"); Back(player, UIManager.GetInstance()._Footer); });
            Add("my page, the tutorial done", () => IsAt(UIManager.ViewScene.MyPage) && !MyPageMenu.Instance.IsFirstGuid,
                () => System.Console.WriteLine("tutorial step " + Data.Load.data._userTutorial.tutorial_step));
        }

        /// <summary>A tutorial dialog on my page closed by its OK.</summary>
        private void TutorialDialogOnMyPage(Player player)
        {
            DialogBase guide = null;
            Add("the tutorial's dialog on my page: OK", () => IsAt(UIManager.ViewScene.MyPage) && (guide = UIManager.GetInstance().NowOpenDialog) != null && guide.GetNowScene() == DialogBase.DialogScene.WAIT,
                () => player.Tap(guide.transform.Find("ButtonBase/Button1")));
        }

        /// <summary>
        /// A tutorial chapter from its map: the chapter the map selects (the one the tutorial's step
        /// opened last) tapped until its summary shows, the summary's start, its scenario's messages
        /// tapped on until its battle shows, and the battle played to its result.
        /// </summary>
        private void TutorialChapter(Player player, int chapter)
        {
            int again = m_Steps.Count;
            Add("the tutorial's chapters show", () => IsAt(UIManager.ViewScene.AreaSelect) && UnityEngine.Object.FindObjectOfType<ChapterSelectButton>() != null
                && AreaSelectUI.GetInstance().ChapterDataList.Count >= chapter && AreaSelectUI.GetInstance().ChapterDataList[chapter - 1].IsOpen,
                () => System.Console.WriteLine("chapters: " + Chapters()));
            DialogBase summary = null;
            float tappedAt = -1f;
            Add("tap on chapter " + chapter + " until its summary shows", () =>
            {
                if ((summary = UIManager.GetInstance().NowOpenDialog) != null)
                {
                    return summary.GetNowScene() == DialogBase.DialogScene.WAIT;
                }
                AreaSelectUI areas = AreaSelectUI.GetInstance();
                if (Time.time - tappedAt > PACE && !PrefabBuilder.Get<bool>(areas, "IsPlayingUnlockChapter"))
                {
                    tappedAt = Time.time;
                    player.Tap(PrefabBuilder.Get<Component>(PrefabBuilder.Get<System.Collections.Generic.List<ChapterSelectButton>>(areas, "_chapterSelectButtonList")[chapter - 1], "_button").transform);
                }
                return false;
            });
            Add("the summary's start", () => true, () => player.Tap(summary.transform.Find("ButtonBase/Button1")));
            TapUntil(player, "the scenario", UIManager.ViewScene.Scenario, UIManager.ViewScene.Battle, ScenarioMessage);
            if (chapter < TUTORIAL_CHAPTERS)
            {
                PlayTutorialBattle(player);
            }
            else
            {
                PlayTutorialBattleAgainstTheComputer(player, again);
            }
        }

        /// <summary>
        /// The last tutorial battle, against the computer: its pop-ups closed, the cards its
        /// mulligan names put back (as a drag to the put-back side marks them) and the mulligan
        /// submitted, then the player's turns as against the computer in any battle, until the
        /// battle has a result; lost, the chapter again from its map (the steps from again on).
        /// </summary>
        private void PlayTutorialBattleAgainstTheComputer(Player player, int again)
        {
            float tappedAt = -1f;
            Add("the tutorial's mulligan, then the turns played until the battle has a result", () =>
            {
                if (!(Battle is TutorialBattleMgrBase) || Battle.IsBattleEnd)
                {
                    return Battle is TutorialBattleMgrBase;
                }
                DialogBase dialog = UIManager.GetInstance().NowOpenDialog;
                if (dialog != null)
                {
                    if (dialog.GetNowScene() == DialogBase.DialogScene.WAIT && Time.time - tappedAt > PACE)
                    {
                        tappedAt = Time.time;
                        System.Console.WriteLine("tutorial: pop-up closed");
                        player.Tap(dialog.transform.Find("ButtonBase/Button1"));
                    }
                    return false;
                }
                TutorialAction action = CurrentTutorialAction();
                if (Battle.GetCurrentPhase() is MulliganPhase && IsIdle())
                {
                    Wizard.Battle.Mulligan.PlayerMulliganCtrl mulligan = Battle.SingleMulliganMgr.PlayerMlgCtrl;
                    BattleCardBase card = action == null || action.actionType != TutorialAction.ActionType.MULLIGAN_DRAG ? null
                        : mulligan.GetFirstDrawList().Find(c => c.BaseParameter.BaseCardId == action.targetCardID1 && !mulligan.AbandonList.Contains(c));
                    if (card != null)
                    {
                        System.Console.WriteLine("mulligan: put back " + card.CardId);
                        mulligan.RegisterAbandonCard(card);
                        Battle.VfxMgr.RegisterSequentialVfx(mulligan.MulliganView.DragSuccess());
                    }
                    else if (action != null && action.actionType == TutorialAction.ActionType.MULLIGAN_SUBMIT)
                    {
                        Battle.MulliganSubmit();
                    }
                    return false;
                }
                return PlayTurns(() => false);
            });
            Add("battle result", () => true, () =>
            {
                System.Console.WriteLine("battle over: " + (Battle.IsPlayerWin ? "won" : "lost"));
                if (!Battle.IsPlayerWin)
                {
                    // a lost battle leads back to the chapters' map, where the chapter is played again
                    m_Next = again;
                }
            });
        }

        /// <summary>
        /// The card the tutorial names evolved as its evolve drag ends on it: the processors that
        /// follow the drag's choice, which evolve the card and tell the drag's end to the touch
        /// control.
        /// </summary>
        private static void TutorialEvolveDrag(TutorialAction action)
        {
            BattleCardBase card = Battle.BattlePlayer.InPlayCards.Find(c => c.BaseParameter.BaseCardId == action.targetCardID1);
            if (card != null && card.CanEvolution(false, true))
            {
                System.Console.WriteLine("turn " + Battle.BattlePlayer.Turn + ": evolve " + card.CardId + " by its drag");
                Battle.TouchControl.RegisterTouchProcessor(new Wizard.Battle.Touch.CheckEvolutionCardProcessor(Battle, card, GameMgr.GetIns().GetInputMgr(),
                    card.GetSelectTypeSkill(true).ToList(), null, null, Battle.TouchControl.AfterEvolveDragSelect));
            }
        }
    }
}
