using System.Linq;
using Xunit;

namespace Wizard.Tests.Screens
{
    /// <summary>A section's chapters through the story tasks: a chapter played and finished is cleared, and the next one opens.</summary>
    public sealed class StoryChapterTests
    {
        [Fact]
        public void AFinishedChapterIsClearedAndReleasesTheNext()
        {
            // the chapter's start (story/start) is the battle's, whose manager the session lacks: the user has started the first chapter
            int first = GameServer.Apis.StoryId(1, 1, 1);
            using (var session = new ServerSession(u => u.StoriesStarted = new System.Collections.Generic.List<int> { first }))
            {
                try
                {
                    var info = new StoryInfoTask(false);
                    info.SetParameter(1, 1);
                    session.ConnectOk(info);
                    var chapters = Wizard.Data.StoryInfo.DataList;
                    Assert.Equal(new[] { 1, 2 }, chapters.Select(c => c.chapter_id));
                    Assert.True(chapters[0].is_released);
                    Assert.False(chapters[1].is_released);
                    Assert.True(chapters[0]._isExistBattle);
                    Assert.Equal(AreaSelectUI.ChapterClearStatus.NotCleared, chapters[0].ClearStatus);
                    int storyId = chapters[0].story_id;

                    Assert.Equal(first, storyId);

                    // a chapter not started can't be finished
                    var other = new StoryFinishTask(false);
                    other.SetParameterNoBattle(chapters[1].story_id);
                    session.Connect(other);
                    Assert.Equal(new[] { GameServer.Apis.INVALID_PARAMETER }, session.ErrorCodes);

                    var finish = new StoryFinishTask(false);
                    finish.SetParameterNoBattle(storyId);
                    session.ConnectOk(finish);

                    session.ConnectOk(info);
                    chapters = Wizard.Data.StoryInfo.DataList;
                    Assert.Equal(AreaSelectUI.ChapterClearStatus.Cleared, chapters[0].ClearStatus);
                    Assert.True(chapters[1].is_released);
                }
                finally
                {
                    Wizard.Data.StoryInfo.DataList.Clear();
                }
            }
        }
    }
}
