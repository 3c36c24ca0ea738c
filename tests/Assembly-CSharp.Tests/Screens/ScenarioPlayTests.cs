using UnityEngine;
using Xunit;

namespace Wizard.Tests.Screens
{
    /// <summary>A chapter's scenario from its data, played by taps on its background until its commands have run to their end.</summary>
    public sealed class ScenarioPlayTests
    {
        /// <summary>The label's text without the spaces and the line breaks its width adds.</summary>
        private static string Shown(UILabel label)
        {
            return label.text.Replace("\n", "").Replace(" ", "");
        }

        [Fact]
        public void TapsRunAScenariosMessagesToItsEnd()
        {
            using (var game = new GameAtMyPage())
            {
                try
                {
                    var info = new StoryInfoTask(false);
                    info.SetParameter(1, 1);
                    game.Session.ConnectOk(info);
                    AreaSelectUI._selectSectionId = 1;
                    AreaSelectUI.SetSelectStoryData(Wizard.Data.StoryInfo.DataList[0]);
                    AreaSelectUI._selectStoryType = AreaSelectUI.StoryType.BeforeBattle;

                    ScenarioUI scenario = game.Open<ScenarioUI>(UIManager.ViewScene.Scenario);
                    ScenarioMessageWindow window = PrefabBuilder.Get<ScenarioMessageWindow>(scenario, "_messageWindow");
                    UILabel message = PrefabBuilder.Get<UILabel>(window, "_messageLabel");
                    GameObject endIcon = PrefabBuilder.Get<GameObject>(window, "_scenarioEndIcon");
                    GameObject background = PrefabBuilder.Get<GameObject>(scenario.Background, "_collider");
                    game.Settle(() => Shown(message) == "Chapter1begins.");
                    Assert.False(endIcon.activeSelf);

                    // each tap shows a message whole, or goes on to the next once it is
                    for (int tap = 0; tap < 8 && !endIcon.activeSelf; tap++)
                    {
                        UICamera.Notify(background, "OnClick", null);
                        game.Settle(() => true);
                    }
                    Assert.True(endIcon.activeSelf);
                    Assert.Equal("Ontothebattle.", Shown(message));
                }
                finally
                {
                    AreaSelectUI.ResetStoryParameters();
                    AreaSelectUI._selectSectionId = 1;
                    Wizard.Data.StoryInfo.DataList.Clear();
                }
            }
        }
    }
}
