/*
 * Boots the game through BootedGame, which is disposed at the end, and runs it to the title. It
 * then checks the framework, the server list, the title UI, the active scene, and that no quit was
 * requested.
 */
using Cute;
using UnityEngine;
using Xunit;

namespace Wizard.Tests.Start
{
    /// <summary>The start: the game boots and runs until the title's view shows.</summary>
    public sealed class BootTests
    {
        [Fact]
        public void TheGameBootsToTheTitle()
        {
            using (BootedGame game = new BootedGame())
            {
                game.RunToTitle();

                Assert.True(Toolbox.isFrameWorkLoaded());
                Assert.NotNull(Toolbox.ServerListManager);
                Assert.NotNull(Toolbox.TitleUI);
                Assert.Equal("Title", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
                Assert.False(PlayerLoop.QuitRequested);
            }
        }
    }
}
