// The start's way through the story: the solo play page's first guide, the story's section select
// (a new player's guide leaves its first section alone to tap), a class, the section's chapters, the
// first chapter's prologue and scenario, and the chapter's battle, its class's tutorial battle, played
// as its manager directs (BattlePlay.cs) to its result; the scenario after it, the chapters again
// (the first cleared, the next open); the next chapter, its deck from the stage's deck list, its
// scenario and its story battle against the computer to its result, the scenario after a win and
// the class selection (the class's last chapter done), the chapters again (the second cleared if
// won); back to my page, then the quest page and back, and the
// lottery from my page's banner: a box opened, and back.
using UnityEngine;
using Wizard;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>
        /// The story from the solo play page's story button to the first chapter of a class (1 to
        /// 8; the way "story-n"), its tutorial battle played to its end, the chapters again with
        /// the next one open, and the next one played; then the quests from its quest button, and
        /// the lottery.
        /// </summary>
        private void Story(Player player, int classId = 1)
        {
            OpenScreen(player, Footer.Kind.Story, () => UnityEngine.Object.FindObjectOfType<MyPageItemSoroPlay>(), "_storyButton", UIManager.ViewScene.StorySelectPage, false);
            StorySectionBtn section = null;
            Add("tap on the first section", () => IsAt(UIManager.ViewScene.StorySelectPage) && (section = FirstSection()) != null,
                () => player.Tap(section.transform));
            Add("tap on class " + classId, () => IsAt(UIManager.ViewScene.ClassSelectionPage),
                () => player.Tap(UIManager.GetInstance().GetUIBase(UIManager.ViewScene.ClassSelectionPage).transform.Find("Classes/Class" + classId)));
            Add("the section's chapters show", () => IsAt(UIManager.ViewScene.AreaSelect) && UnityEngine.Object.FindObjectOfType<ChapterSelectButton>() != null,
                () => System.Console.WriteLine("chapters: " + Chapters()));
            // a chapter's first tap selects it, the next opens it: the first chapter of a class is its prologue
            TapUntil(player, "the first chapter", UIManager.ViewScene.AreaSelect, UIManager.ViewScene.Prologue,
                () => PrefabBuilder.Get<Component>(UnityEngine.Object.FindObjectOfType<ChapterSelectButton>(), "_button").transform);
            // the prologue's text, its class's character, then the chapter's scenario
            TapUntil(player, "the prologue", UIManager.ViewScene.Prologue, UIManager.ViewScene.Scenario,
                () => PrefabBuilder.Get<Component>(UIManager.GetInstance().GetUIBase(UIManager.ViewScene.Prologue), "BgArea").transform);
            // the scenario's messages, each tapped on until its commands have run to their end and the
            // chapter's battle shows: its class's tutorial battle
            TapUntil(player, "the scenario", UIManager.ViewScene.Scenario, UIManager.ViewScene.Battle, ScenarioMessage);
            PlayTutorialBattle(player);
            // the result's animations, then the tutorial's last pop-up, whose button leads back to
            // the chapter's scenario; its messages tapped on until the chapters show again
            DialogBase last = null;
            Add("the result, then the tutorial's last pop-up", () => IsAt(UIManager.ViewScene.Scenario)
                || (last = UIManager.GetInstance().NowOpenDialog) != null && last.GetNowScene() == DialogBase.DialogScene.WAIT, () =>
            {
                if (!IsAt(UIManager.ViewScene.Scenario))
                {
                    player.Tap(last.transform.Find("ButtonBase/Button1"));
                }
            });
            TapUntil(player, "the scenario after the battle", UIManager.ViewScene.Scenario, UIManager.ViewScene.AreaSelect, ScenarioMessage);
            Add("the chapters again, the first cleared and the next open", () => IsAt(UIManager.ViewScene.AreaSelect) && UnityEngine.Object.FindObjectOfType<ChapterSelectButton>() != null
                && AreaSelectUI.GetInstance().ChapterDataList.Count > 1 && AreaSelectUI.GetInstance().ChapterDataList[0].IsCleared && AreaSelectUI.GetInstance().ChapterDataList[1].IsOpen,
                () => System.Console.WriteLine("chapters: " + Chapters()));
            // the second chapter, played with a deck of the class
            NextChapter(player, classId);
            // back from the chapters: the class selection, the section select, my page
            foreach (UIManager.ViewScene scene in new[] { UIManager.ViewScene.AreaSelect, UIManager.ViewScene.ClassSelectionPage, UIManager.ViewScene.StorySelectPage })
            {
                UIManager.ViewScene at = scene;
                Add(at + " shows", () => IsAt(at) && UIManager.GetInstance().NowOpenDialog == null, () => Back(player, UIManager.GetInstance()._Footer));
            }
            Add("my page", () => IsAt(UIManager.ViewScene.MyPage));
            // the quests from the solo play page's quest card: the quest page, and back
            OpenScreen(player, Footer.Kind.Story, () => UnityEngine.Object.FindObjectOfType<MyPageItemSoroPlay>(), "_questButton", UIManager.ViewScene.QuestSelectionPage);
            Add("my page again", () => IsAt(UIManager.ViewScene.MyPage));
            Lottery(player);
        }

        /// <summary>
        /// The next chapter from the map: its first tap selects it, the next opens it; a regular
        /// chapter's battle asks for a deck (the first that may be played), then its scenario, its
        /// story battle against the computer played to its result; won, the scenario after it and
        /// the class selection (the class's last chapter done), the class again; lost, the map
        /// again; the map with the chapter cleared if won.
        /// </summary>
        private void NextChapter(Player player, int classId)
        {
            Wizard.DeckListMenuUI decks = null;
            float tappedAt = -1f;
            Add("tap on the second chapter until the deck list shows", () =>
            {
                if ((decks = UnityEngine.Object.FindObjectOfType<Wizard.DeckListMenuUI>()) != null && decks.gameObject.activeInHierarchy && FirstDeck(decks) != null)
                {
                    return true;
                }
                if (Time.time - tappedAt > PACE && IsAt(UIManager.ViewScene.AreaSelect) && UIManager.GetInstance().NowOpenDialog == null && !PrefabBuilder.Get<bool>(AreaSelectUI.GetInstance(), "IsPlayingUnlockChapter"))
                {
                    tappedAt = Time.time;
                    System.Console.WriteLine("tap on the second chapter");
                    ChapterSelectButton second = PrefabBuilder.Get<System.Collections.Generic.List<ChapterSelectButton>>(AreaSelectUI.GetInstance(), "_chapterSelectButtonList")[1];
                    player.Tap(PrefabBuilder.Get<Component>(second, "_button").transform);
                }
                return false;
            });
            Add("tap on the first deck that may be played", () => FirstDeck(decks) != null, () => player.Tap(FirstDeck(decks)));
            TapUntil(player, "the second chapter's scenario", UIManager.ViewScene.Scenario, UIManager.ViewScene.Battle, ScenarioMessage);
            Add("the chapter's story battle", () => Battle != null && IsAt(UIManager.ViewScene.Battle),
                () => System.Console.WriteLine("story battle: " + Battle.GetType().Name + ", enemy class " + GameMgr.GetIns().GetDataMgr().GetEnemyClassId()));
            PlayBattle(player, UIManager.ViewScene.Scenario, false, 3, ClassInfomation);
            // the result's home button leads a won battle on to the scenario after it, a lost one
            // back to the chapters
            bool won = false;
            m_Steps[m_Steps.Count - 1] = new Step
            {
                Name = "the scenario after the battle, or the chapters after a loss",
                Ready = () => IsAt(UIManager.ViewScene.Scenario) || IsAt(UIManager.ViewScene.AreaSelect),
                Do = () => won = IsAt(UIManager.ViewScene.Scenario),
            };
            // the scenario after a won battle of the class's last chapter ends its story: the class
            // selection, where the class tapped again opens its map
            When(() => won, () =>
            {
                TapUntil(player, "the scenario after the second battle", UIManager.ViewScene.Scenario, UIManager.ViewScene.ClassSelectionPage, ScenarioMessage);
                Add("tap on class " + classId + " again", () => IsAt(UIManager.ViewScene.ClassSelectionPage) && UIManager.GetInstance().NowOpenDialog == null,
                    () => player.Tap(UIManager.GetInstance().GetUIBase(UIManager.ViewScene.ClassSelectionPage).transform.Find("Classes/Class" + classId)));
            });
            Add("the chapters again, the second cleared if its battle was won", () => IsAt(UIManager.ViewScene.AreaSelect) && UnityEngine.Object.FindObjectOfType<ChapterSelectButton>() != null
                && AreaSelectUI.GetInstance().ChapterDataList.Count > 1 && AreaSelectUI.GetInstance().ChapterDataList[1].IsCleared == won,
                () => System.Console.WriteLine("chapters: " + Chapters()));
        }

        /// <summary>The scenario's message area, which a tap moves on.</summary>
        private static Transform ScenarioMessage()
        {
            return PrefabBuilder.Get<GameObject>(((ScenarioUI)UIManager.GetInstance().GetUIBase(UIManager.ViewScene.Scenario)).Background, "_collider").transform;
        }

        /// <summary>The section's chapters: each one's id, whether it is open and how far it is played.</summary>
        private static string Chapters()
        {
            return string.Join(", ", AreaSelectUI.GetInstance().ChapterDataList.ConvertAll(c => c.ChapterID + (c.IsOpen ? " open " : " closed ") + c.ClearState));
        }

        /// <summary>
        /// The lottery from my page's banner: my page's home, the lottery's banner (its image
        /// downloaded) tapped, the lottery page, the box of the login day the player has reached
        /// tapped open, its rupies, the dialog of what it gave closed, and back to my page.
        /// </summary>
        private void Lottery(Player player)
        {
            Footer footer = null;
            Add(null, () => IsAt(UIManager.ViewScene.MyPage),
                () => { footer = UIManager.GetInstance()._Footer; if (footer.CurrentIndex != (int)Footer.Kind.Home) { player.TapFooter(footer, Footer.Kind.Home); } });
            GameObject banner = null;
            Add("tap on the lottery's banner", () => IsAt(UIManager.ViewScene.MyPage) && (banner = LotteryBanner()) != null, () =>
            {
                Texture image = banner.GetComponent<UITexture>().mainTexture;
                System.Console.WriteLine("the lottery's banner: image " + image.width + "x" + image.height);
                player.Tap(banner.transform);
            });
            Wizard.Lottery.LotteryTreasureBox box = null;
            int rupies = 0;
            Add("tap on the box the player has reached", () => IsAt(UIManager.ViewScene.LotteryPage) && (box = ReachedBox()) != null, () =>
            {
                rupies = PlayerStaticData.UserRupyCount;
                System.Console.WriteLine("box " + box.LotteryRewardData.MissionId + ", rupies " + rupies);
                player.Tap(box.transform);
            });
            DialogBase dialog = null;
            Add("the box opens", () => box.LotteryRewardData.state == Wizard.Lottery.LotteryRewardData.eLotteryRewardState.Received
                && (dialog = UIManager.GetInstance().NowOpenDialog) != null && dialog.GetNowScene() == DialogBase.DialogScene.WAIT, () =>
            {
                System.Console.WriteLine("rupies " + rupies + " -> " + PlayerStaticData.UserRupyCount);
                player.Tap(dialog.transform.Find("ButtonBase/Button1"));
            });
            Add(null, () => IsAt(UIManager.ViewScene.LotteryPage) && UIManager.GetInstance().NowOpenDialog == null, () => Back(player, footer));
            Add("my page at last", () => IsAt(UIManager.ViewScene.MyPage));
        }

        /// <summary>My page's lottery banner once its image is in; null before.</summary>
        private static GameObject LotteryBanner()
        {
            MyPageBanner banners = MyPageBanner.instance;
            if (banners == null || !banners.gameObject.activeInHierarchy)
            {
                return null;
            }
            foreach (MyPageBannerBase.BannerInfo banner in PrefabBuilder.Get<System.Collections.Generic.List<MyPageBannerBase.BannerInfo>>(banners, "_bannerList") ?? new System.Collections.Generic.List<MyPageBannerBase.BannerInfo>())
            {
                if (banner.Click == "lottery" && banner.BannerGameObject != null && banner.BannerGameObject.activeInHierarchy && banner.BannerGameObject.GetComponent<UITexture>().mainTexture != null)
                {
                    return banner.BannerGameObject;
                }
            }
            return null;
        }

        /// <summary>The lottery page's first box the player has reached and not opened.</summary>
        private static Wizard.Lottery.LotteryTreasureBox ReachedBox()
        {
            foreach (Wizard.Lottery.LotteryTreasureBox box in UIManager.GetInstance().GetUIBase(UIManager.ViewScene.LotteryPage).GetComponentsInChildren<Wizard.Lottery.LotteryTreasureBox>())
            {
                if (box.LotteryRewardData != null && box.gameObject.activeInHierarchy && box.LotteryRewardData.state == Wizard.Lottery.LotteryRewardData.eLotteryRewardState.NotReceived)
                {
                    return box;
                }
            }
            return null;
        }

        /// <summary>A screen's object tapped, a pace apart, until the next screen shows.</summary>
        private void TapUntil(Player player, string name, UIManager.ViewScene at, UIManager.ViewScene next, System.Func<Transform> target)
        {
            float tappedAt = -1f;
            Add("tap on " + name + " until " + next + " shows", () =>
            {
                if (IsAt(next))
                {
                    return true;
                }
                // (a view being changed to is not ready for taps until the change has ended)
                if (Time.time - tappedAt > PACE && IsAt(at) && UIManager.GetInstance().NowOpenDialog == null && !PrefabBuilder.Get<bool>(UIManager.GetInstance(), "_isChangingView"))
                {
                    tappedAt = Time.time;
                    System.Console.WriteLine("tap on " + name);
                    player.Tap(target());
                }
                return false;
            });
        }

        /// <summary>The section select's first section button that may be tapped (a new player's first guide leaves one).</summary>
        private static StorySectionBtn FirstSection()
        {
            foreach (StorySectionBtn button in UnityEngine.Object.FindObjectsOfType<StorySectionBtn>())
            {
                if (button.gameObject.activeInHierarchy && PrefabBuilder.Get<UITexture>(button, "_textureBtnImage").color.r > 0.9f)
                {
                    return button;
                }
            }
            return null;
        }
    }
}
