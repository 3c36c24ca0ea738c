using Cute;
using UnityEngine;

namespace Wizard.Tests.UI
{
    /// <summary>
    /// The game as TestGame sets it up, with the resources manager the screens load their atlases
    /// and images through, and the clock stepped a frame at a time.
    /// </summary>
    internal static class UIGame
    {
        public static UIManager Start()
        {
            TestGame.Start();
            GameObject root = new GameObject("Resources");
            Toolbox.AssetManager = root.AddComponent<AssetManager>();
            Toolbox.ResourcesManager = root.AddComponent<ResourcesManager>();
            PlayerLoop.FixedStep = 1f / 30f;
            return UIManager.GetInstance();
        }

        public static void End()
        {
            PlayerLoop.FixedStep = 0f;
            PlayerLoop.Reset();
            Toolbox.AssetManager = null;
            Toolbox.ResourcesManager = null;
        }
    }
}
