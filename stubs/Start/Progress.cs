// What the start prints of the game's way from boot on: scene loads (Program), the view scene
// UIManager shows, the title's steps as they finish, my page with its header, and the footer's answer.
using System;
using Cute;
using UnityEngine;
using Wizard;
using Wizard.Title;

namespace Start
{
    public sealed class Progress
    {
        /// <summary>The footer button the player taps on my page.</summary>
        public const Footer.Kind FooterTapped = Footer.Kind.Battle;

        private readonly Player m_Player;
        private bool m_FrameworkLoaded;
        private UIManager.ViewScene m_View = UIManager.ViewScene.None;
        private GameSetup m_Setup;
        private ITitleProc m_Proc;
        private ITitleProc m_ProcPrinted;
        private bool m_MyPageReached;
        private bool m_FooterAnswered;
        private readonly Route m_Route;
        private string m_Furthest = "boot";

        public Progress(string route)
        {
            m_Player = new Player(Print);
            m_Route = Route.Make(route, m_Player);
        }

        /// <summary>True once my page and the footer's answer are reached (for a way from the title, at once), and the way on from there is gone.</summary>
        public bool Done
        {
            get { return (m_FooterAnswered || m_Route.FromTitle) && m_Route.Done; }
        }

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
            if (ui != null)
            {
                m_Player.Play(ui);
                CheckMyPage(ui);
                string step = (m_FooterAnswered || m_Route.FromTitle) && !ui.IsLocked() && !ui.isFading() ? m_Route.Run() : null;
                if (step != null)
                {
                    Print(step);
                }
            }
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
            // A step has finished when the next one starts, or, the last, when the steps stop running.
            ITitleProc proc = m_Setup.CurrentProc;
            if (m_Proc != null && (proc != m_Proc || !m_Setup.IsRunning && m_Proc.IsFinished))
            {
                Print("title step " + m_Proc.GetType().Name + " finished");
                m_ProcPrinted = m_Proc;
                m_Proc = null;
            }
            if (proc != null && proc != m_Proc && proc != m_ProcPrinted)
            {
                m_Proc = proc;
            }
        }

        /// <summary>
        /// My page once it has set itself up and the change to it has ended: its header tells who
        /// plays; the player then taps a footer button, and the footer answers when my page shows
        /// that button's page.
        /// </summary>
        private void CheckMyPage(UIManager ui)
        {
            MyPageMenu myPage = MyPageMenu.Instance;
            if (ui.GetCurrentScene() != UIManager.ViewScene.MyPage || myPage == null || !myPage.IsSetupComplete || ui.IsLocked() || ui.isFading())
            {
                return;
            }
            if (!m_MyPageReached)
            {
                m_MyPageReached = true;
                TopBar topBar = myPage.TopBar;
                Print("my page reached; header: name " + topBar.NameLabel.text + ", crystals " + topBar.CrystalLabel.text + ", rupies " + topBar.RupyLabel.text
                    + "; footer on page " + (Footer.Kind)ui._Footer.CurrentIndex);
                m_Player.TapFooter(ui._Footer, FooterTapped);
                return;
            }
            MyPageItem page = myPage.BattleMenu;
            if (!m_FooterAnswered && ui._Footer.CurrentIndex == (int)FooterTapped && page != null && page.gameObject.activeInHierarchy)
            {
                m_FooterAnswered = true;
                Print("footer answered: my page shows its " + FooterTapped + " page (" + page.GetType().Name + ")");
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
            Console.WriteLine(Done ? "my page and its footer's answer reached" : "not done; got as far as: " + m_Furthest);
        }
    }
}
