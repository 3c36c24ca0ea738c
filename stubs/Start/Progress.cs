// What the start prints of the game's way from boot on, and the player's part: the taps and answers a
// player gives on the way to my page.
using System;
using Cute;
using UnityEngine;
using Wizard.Title;

namespace Start
{
    public sealed class Progress
    {
        private bool m_FrameworkLoaded;
        private UIManager.ViewScene m_View = UIManager.ViewScene.None;
        private GameSetup m_Setup;
        private ITitleProc m_Proc;
        private readonly Player m_Player;
        private bool m_MyPageReached;
        private string m_Furthest = "boot";

        public Progress()
        {
            m_Player = new Player(Print);
        }

        /// <summary>True once my page and the footer's answer are reached.</summary>
        public bool Done { get; private set; }

        /// <summary>Prints each step as it is reached and plays the player; true when the run is over.</summary>
        public bool Check()
        {
            if (!m_FrameworkLoaded && Toolbox.isFrameWorkLoaded())
            {
                m_FrameworkLoaded = true;
                Print("framework managers registered in Cute.Toolbox");
            }
            UIManager ui = UIManager.GetInstance();
            if (ui != null && ui.GetCurrentScene() != m_View)
            {
                m_View = ui.GetCurrentScene();
                Print("view scene " + m_View);
            }
            CheckTitle();
            m_Player.Play(ui);
            return Done || PlayerLoop.QuitRequested;
        }

        /// <summary>Follows the title's steps as they finish.</summary>
        private void CheckTitle()
        {
            TitleUI title = Toolbox.TitleUI;
            if (title == null)
            {
                return;
            }
            if (title.m_gameSetup != m_Setup)
            {
                m_Setup = title.m_gameSetup;
                m_Proc = null;
            }
            if (m_Setup == null)
            {
                return;
            }
            ITitleProc proc = m_Setup.CurrentProc;
            if (proc != m_Proc)
            {
                if (m_Proc != null)
                {
                    Print("title step " + m_Proc.GetType().Name + " finished");
                }
                m_Proc = proc;
            }
        }

        private void Print(string step)
        {
            m_Furthest = step;
            Console.WriteLine("[" + Time.time.ToString("0.0") + " s] " + step);
        }

        public void Report()
        {
            Console.WriteLine("frames run: " + Time.frameCount + ", game time " + Time.time.ToString("0.0") + " s");
            Console.WriteLine("active scene: " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Console.WriteLine(Done ? "my page and its footer reached" : "not done; got as far as: " + m_Furthest);
        }
    }
}
