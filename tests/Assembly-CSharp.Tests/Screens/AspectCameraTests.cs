using UnityEngine;
using Xunit;

namespace Wizard.Tests.Screens
{
    /// <summary>
    /// The part of the screen the layout uses: all of it up to 16:9, a 16:9 band on wider screens.
    /// </summary>
    public sealed class AspectCameraTests
    {
        [Fact]
        public void AWideScreenKeepsTheLayoutToA16By9Band()
        {
            int width = Screen.width;
            int height = Screen.height;
            try
            {
                Screen.width = 1280;
                Screen.height = 720;
                Assert.Equal(1f, AspectCamera.SafeAreaRate, 3);

                Screen.width = 2000;
                Screen.height = 1000;
                Assert.Equal(0.889f, AspectCamera.SafeAreaRate, 3);

                Screen.width = 1000;
                Screen.height = 2000;
                Assert.Equal(0.889f, AspectCamera.SafeAreaRate, 3);
            }
            finally
            {
                Screen.width = width;
                Screen.height = height;
            }
        }
    }
}
