using System.Linq;
using Wizard.Tests.Screens;
using Xunit;

namespace Wizard.Tests.Story
{
    /// <summary>A regular chapter (not a class's tutorial): its stage's decks, its start and its battle's finish.</summary>
    public sealed class StoryChapterBattleTests
    {
        /// <summary>
        /// Section 1 chapter 2 of the first class, released by the first: it is no tutorial, its
        /// stage's deck list holds the class's default deck, and its battle started with that deck
        /// and finished lost leaves it uncleared; won, it is cleared.
        /// </summary>
        [Fact]
        public void TheSecondChaptersBattleWonClearsIt()
        {
            int first = GameServer.Apis.StoryId(1, 1, 1);
            using (var session = new ServerSession(u => u.StoriesFinished.Add(first)))
            {
                try
                {
                    TestGame.Managers();
                    var info = new StoryInfoTask(false);
                    info.SetParameter(1, 1);
                    session.ConnectOk(info);
                    StoryInfoData chapter = Wizard.Data.StoryInfo.DataList[1];
                    Assert.True(chapter.is_released);
                    Assert.True(chapter._isExistBattle);
                    AreaSelectUI._selectSectionId = 1;
                    AreaSelectUI.SetSelectStoryData(chapter);
                    Assert.False(AreaSelectUI.IsClassTutorial);

                    // the stage's decks: the class's default deck (its class plus 90) among them
                    var decks = new StoryDeckListTask(chapter.DictDeckSkinIdOverride, false);
                    decks.SetParameter(chapter.story_id, chapter.AvailableDeckClassList);
                    session.ConnectOk(decks);
                    DeckData deck = decks.DisplayDeckListParamData.GetDeckListByAttribute(DeckAttributeType.DefaultDeck).First(d => d.GetDeckID() == 91);
                    Assert.Contains(deck.GetDeckClassID(), chapter.AvailableDeckClassList);

                    System.Func<int, StoryFinishTask> finish = success =>
                    {
                        var start = new StoryStartTask(false);
                        start.SetParameter(new[] { chapter.story_id }, deck.GetDeckID());
                        session.ConnectOk(start);
                        var task = new StoryFinishTask(false);
                        task.SetParameter(chapter.story_id, success, 0, 6, deck.GetDeckID(), false, Format.Unlimited, deck.GetDeckClassID(), 4, 0, 3, 0, 20, 12, 4, 0, 1, 6);
                        return task;
                    };
                    session.ConnectOk(finish(0));
                    session.ConnectOk(info);
                    Assert.Equal(AreaSelectUI.ChapterClearStatus.NotCleared, Wizard.Data.StoryInfo.DataList[1].ClearStatus);

                    session.ConnectOk(finish(1));
                    session.ConnectOk(info);
                    Assert.Equal(AreaSelectUI.ChapterClearStatus.Cleared, Wizard.Data.StoryInfo.DataList[1].ClearStatus);
                }
                finally
                {
                    AreaSelectUI.ResetStoryParameters();
                    AreaSelectUI._selectSectionId = 1;
                    Wizard.Data.StoryInfo.DataList.Clear();
                }
            }
        }

        /// <summary>
        /// Every class's second chapter, once its first is finished, lists a deck of a class the
        /// chapter allows that may be played: the class's own default deck, whole.
        /// </summary>
        [Fact]
        public void EveryClasssSecondChapterListsADeckThatMayBePlayed()
        {
            using (var session = new ServerSession(u => u.StoriesFinished.AddRange(Enumerable.Range(1, 8).Select(c => GameServer.Apis.StoryId(1, c, 1)))))
            {
                try
                {
                    // the game's managers, the card master and the user's load (the card sets in rotation) as the title loads them
                    TestGame.Managers();
                    var cardMaster = new GetCardMasterTask("");
                    session.ConnectOk(cardMaster);
                    CardMaster.SetInstance(CardMaster.CardMasterId.Default, new CardMaster(cardMaster.CardMasterJsonData));
                    var load = new LoadTask();
                    load.SetParameter();
                    session.ConnectOk(load);
                    for (int classId = 1; classId <= 8; classId++)
                    {
                        var info = new StoryInfoTask(false);
                        info.SetParameter(1, classId);
                        session.ConnectOk(info);
                        StoryInfoData chapter = Wizard.Data.StoryInfo.DataList[1];
                        Assert.True(chapter.is_released);
                        var decks = new StoryDeckListTask(chapter.DictDeckSkinIdOverride, false);
                        decks.SetParameter(chapter.story_id, chapter.AvailableDeckClassList);
                        session.ConnectOk(decks);
                        DeckData deck = decks.DisplayDeckListParamData.GetDeckListByAttribute(DeckAttributeType.DefaultDeck)
                            .First(d => chapter.AvailableDeckClassList.Contains(d.GetDeckClassID()));
                        Assert.Equal(classId, deck.GetDeckClassID());
                        DeckData.UnusableReason reason;
                        Assert.True(deck.IsUsable(out reason), "class " + classId + ": " + reason);
                    }
                }
                finally
                {
                    Wizard.Data.StoryInfo.DataList.Clear();
                }
            }
        }
    }
}
