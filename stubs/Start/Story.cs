// The start's way through the story: the story page's section select, a section's chapters, a
// chapter's scenario played by taps, its battle where it has one, and back to my page.
using System.Collections.Generic;
using UnityEngine;
using Wizard;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>The story from the solo play page's story button.</summary>
        private void Story(Player player)
        {
            OpenScreen(player, Footer.Kind.Story, () => UnityEngine.Object.FindObjectOfType<MyPageItemSoroPlay>(), "_storyButton", UIManager.ViewScene.StorySelectPage, false);
            StorySectionBtn section = null;
            Add("tap on the first section", () => IsAt(UIManager.ViewScene.StorySelectPage) && (section = FirstSection()) != null,
                () => player.Tap(section.transform));
            Add("tap on the first class", () => IsAt(UIManager.ViewScene.ClassSelectionPage),
                () => player.Tap(UIManager.GetInstance().GetUIBase(UIManager.ViewScene.ClassSelectionPage).transform.Find("Classes/Class1")));
            Add("the section's chapters show", () => IsAt(UIManager.ViewScene.AreaSelect));
            // a chapter's first tap selects it, the next opens it: tapped until the decks to play it with show
            float tappedAt = -1f;
            Wizard.DeckListMenuUI decks = null;
            Add("tap on the first chapter until it opens", () =>
            {
                if ((decks = UnityEngine.Object.FindObjectOfType<Wizard.DeckListMenuUI>()) != null && FirstDeck(decks) != null)
                {
                    return true;
                }
                if (Time.time - tappedAt > PACE && IsAt(UIManager.ViewScene.AreaSelect) && UIManager.GetInstance().NowOpenDialog == null)
                {
                    tappedAt = Time.time;
                    ChapterSelectButton chapter = UnityEngine.Object.FindObjectOfType<ChapterSelectButton>();
                    if (chapter != null)
                    {
                        System.Console.WriteLine("tap on the chapter " + chapter.name);
                        player.Tap(chapter, "_button");
                    }
                }
                return false;
            });
            Add("tap on the first deck that may be played", () => true, () => player.Tap(FirstDeck(decks)));
            Add("the chapter's scenario shows", () => IsAt(UIManager.ViewScene.Scenario));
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
