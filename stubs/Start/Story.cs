// The start's way through the story: the solo play page's first guide, the story's section select
// (a new player's guide leaves its first section alone to tap), a class, and the section's chapters.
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
            Add("the section's chapters show", () => IsAt(UIManager.ViewScene.AreaSelect) && UnityEngine.Object.FindObjectOfType<ChapterSelectButton>() != null,
                () => System.Console.WriteLine("chapters: " + UnityEngine.Object.FindObjectsOfType<ChapterSelectButton>().Length));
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
