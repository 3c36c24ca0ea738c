// The start's way through the story: the solo play page's first guide, the story's section select
// (a new player's guide leaves its first section alone to tap), a class, the section's chapters, the
// first chapter's prologue, scenario and battle, back to my page, then the quest page and back.
using UnityEngine;
using Wizard;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>The story from the solo play page's story button, then the quests from its quest button.</summary>
        private void Story(Player player)
        {
            OpenScreen(player, Footer.Kind.Story, () => UnityEngine.Object.FindObjectOfType<MyPageItemSoroPlay>(), "_storyButton", UIManager.ViewScene.StorySelectPage, false);
            StorySectionBtn section = null;
            Add("tap on the first section", () => IsAt(UIManager.ViewScene.StorySelectPage) && (section = FirstSection()) != null,
                () => player.Tap(section.transform));
            Add("tap on the first class", () => IsAt(UIManager.ViewScene.ClassSelectionPage),
                () => player.Tap(UIManager.GetInstance().GetUIBase(UIManager.ViewScene.ClassSelectionPage).transform.Find("Classes/Class1")));
            Add("the section's chapters show", () => IsAt(UIManager.ViewScene.AreaSelect) && UnityEngine.Object.FindObjectOfType<ChapterSelectButton>() != null,
                () => System.Console.WriteLine("chapters: " + UnityEngine.Object.FindObjectsOfType<ChapterSelectButton>().Length));
            // a chapter's first tap selects it, the next opens it: the first chapter of a class is its prologue
            TapUntil(player, "the first chapter", UIManager.ViewScene.AreaSelect, UIManager.ViewScene.Prologue,
                () => PrefabBuilder.Get<Component>(UnityEngine.Object.FindObjectOfType<ChapterSelectButton>(), "_button").transform);
            // the prologue's text, its class's character, then the chapter's scenario
            TapUntil(player, "the prologue", UIManager.ViewScene.Prologue, UIManager.ViewScene.Scenario,
                () => PrefabBuilder.Get<Component>(UIManager.GetInstance().GetUIBase(UIManager.ViewScene.Prologue), "BgArea").transform);
            // the scenario's messages, each tapped on until its commands have run to their end and the battle shows
            TapUntil(player, "the scenario", UIManager.ViewScene.Scenario, UIManager.ViewScene.Battle,
                () => PrefabBuilder.Get<GameObject>(((ScenarioUI)UIManager.GetInstance().GetUIBase(UIManager.ViewScene.Scenario)).Background, "_collider").transform);
            // the battle to its result; a story's result goes back to the section's chapters
            PlayBattle(player, UIManager.ViewScene.AreaSelect);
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
                if (Time.time - tappedAt > PACE && IsAt(at) && UIManager.GetInstance().NowOpenDialog == null)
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
