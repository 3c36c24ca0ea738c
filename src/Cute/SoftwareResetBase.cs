using System;
using UnityEngine;

namespace Cute
{
    /// <summary>
    /// ソフトウェアリセット
    /// Restarts the game without ending the process: runs the game's reset action, destroys the
    /// objects kept across scenes (the managers among them), forgets the managers and loads the
    /// _SoftwareReset scene, which boots again.
    /// </summary>
    public class SoftwareResetBase
    {
        private static bool s_isSoftwareReset;
        private static Action s_resetAction;

        public static bool IsSoftwareReset()
        {
            return s_isSoftwareReset;
        }

        /// <summary>The game's own clean-up, run first on every reset.</summary>
        protected static void SetResetAction(Action action)
        {
            s_resetAction = action;
        }

        public static void SoftwareReset()
        {
            SoftwareReset(null);
        }

        protected static void SoftwareReset(Action onReset)
        {
            s_isSoftwareReset = true;

            if (s_resetAction != null)
            {
                s_resetAction();
            }
            if (onReset != null)
            {
                onReset();
            }

            // Everything kept across scenes lies in the scene of the boot system's object.
            if (Toolbox.BootSystem != null)
            {
                foreach (GameObject obj in Toolbox.BootSystem.gameObject.scene.GetRootGameObjects())
                {
                    UnityEngine.Object.Destroy(obj);
                }
            }
            Toolbox.Clear();

            UnityEngine.SceneManagement.SceneManager.LoadScene(SceneType._SoftwareReset.ToString());
        }
    }
}
