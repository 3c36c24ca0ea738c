// What the start prints of the game's way from boot on.
using System;
using Cute;
using UnityEngine;

namespace Start
{
    public sealed class Progress
    {
        private bool m_FrameworkLoaded;
        private string m_View = "";

        /// <summary>Prints each step as it is reached; true once the game has quit.</summary>
        public bool Check()
        {
            if (!m_FrameworkLoaded && Toolbox.isFrameWorkLoaded())
            {
                m_FrameworkLoaded = true;
                Console.WriteLine("framework managers registered in Cute.Toolbox");
            }
            return PlayerLoop.QuitRequested;
        }

        public void Report()
        {
            Console.WriteLine("frames run: " + Time.frameCount + ", game time " + Time.time.ToString("0.0") + " s");
            Console.WriteLine("framework managers registered: " + Toolbox.isFrameWorkLoaded());
            Console.WriteLine("active scene: " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }
    }
}
