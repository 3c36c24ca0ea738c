using System;
using Cute;

namespace Wizard
{
    /// <summary>
    /// The game's software reset: the framework's reset, after the game has stopped its
    /// connections.
    /// </summary>
    public class SoftwareReset : SoftwareResetBase
    {
        /// <summary>Installs the game's clean-up that every reset runs first.</summary>
        public static void setAction()
        {
            SetResetAction(OnReset);
        }

        public static void exec(Action onReset = null)
        {
            SoftwareReset(onReset);
        }

        private static void OnReset()
        {
            if (Cute.Toolbox.NetworkManager != null)
            {
                Cute.Toolbox.NetworkManager.StopConnectCoroutine();
            }
        }
    }
}
