// The player's part in the start: taps and typing as a player gives them, through the game's own
// buttons and inputs (NGUI's camera tells the tapped object, UICamera.Notify).
using System;
using System.Collections.Generic;
using Cute;
using UnityEngine;

namespace Start
{
    public sealed class Player
    {
        /// <summary>The name the player types when a name is asked for.</summary>
        public const string Name = "Player1";

        /// <summary>
        /// The dialogs the player answers, by their title (the text's key while the game has no
        /// text for it), and the button pressed: 1 is the first (blue) button.
        /// </summary>
        private static readonly Dictionary<string, int> s_Answers = new Dictionary<string, int>()
        {
            { "TelreVan_001", 1 },  // the resource download: download
            { "Common_0036", 1 },   // the news page: close
            { "Dia_DeckSelect_001_Title", 1 },  // the chosen deck: decide
            { "Story_0022", 1 },    // the practice's difficulty: decide
            { "Mail_0021", 1 },     // the presents received: close
            { "Dia_BuyCard_001_Title", 1 },     // a card pack's purchase: buy
            { "Card_0080", 1 },     // a card's destruct: destruct
            { "Card_0081", 1 },     // a card's craft: craft
        };

        /// <summary>The seconds after which a tap on the title that its setup has not taken up is tried again.</summary>
        private const float TITLE_TAP_AGAIN = 10f;

        private readonly Action<string> m_Print;
        private DialogBase m_Dialog;
        private Transform m_Skipped;
        private TitleUI m_TitleTapped;
        private float m_TitleTappedAt;
        private CreateNameDynamicView m_NameView;
        private float m_NameViewSeenAt;
        private float m_TipsTappedAt;

        public Player(Action<string> print)
        {
            m_Print = print;
        }

        /// <summary>Does what a player would do on the screen shown now.</summary>
        public void Play(UIManager ui)
        {
            if (ui == null)
            {
                return;
            }
            TapTitle(ui);
            TypeName();
            AnswerDialog(ui);
            SkipLoginBonus(ui);
            TapFirstTips();
        }

        private static bool IsBusy()
        {
            UIManager ui = UIManager.GetInstance();
            return ui.isFading() || Toolbox.NetworkManager != null && Toolbox.NetworkManager.isConnect;
        }

        private static void Tap(GameObject target)
        {
            UICamera.Notify(target, "OnClick", null);
        }

        /// <summary>
        /// An object that tells a press from a tap (a card of a list): pressed with the button
        /// held, let go, then tapped.
        /// </summary>
        public void PressAndTap(Transform target)
        {
            Input.SetMouseButton(0, true);
            UICamera.Notify(target.gameObject, "OnPress", true);
            Input.SetMouseButton(0, false);
            UICamera.Notify(target.gameObject, "OnPress", false);
            Tap(target.gameObject);
        }

        /// <summary>An object on the screen that takes taps.</summary>
        public void Tap(Transform target)
        {
            Tap(target.gameObject);
        }

        /// <summary>A button on the screen.</summary>
        public void Tap(UIButton button)
        {
            Tap(button.gameObject);
        }

        /// <summary>The button a screen holds in its field of that name.</summary>
        public void Tap(Component screen, string button)
        {
            Tap(PrefabBuilder.Get<Component>(screen, button).gameObject);
        }

        /// <summary>
        /// The title's touch-start area, once the title is shown (again after the game restarted), and
        /// again, as a player taps again, while its setup has not begun TITLE_TAP_AGAIN seconds after.
        /// </summary>
        private void TapTitle(UIManager ui)
        {
            TitleUI title = Toolbox.TitleUI;
            if (title == null || ui.GetCurrentScene() != UIManager.ViewScene.Title || title.m_gameSetup == null || IsBusy()
                || m_TitleTapped == title && (title.m_gameSetup.CurrentProc != null || title.m_gameSetup.IsRunning || Time.time - m_TitleTappedAt < TITLE_TAP_AGAIN))
            {
                return;
            }
            m_TitleTapped = title;
            m_TitleTappedAt = Time.time;
            m_Print("tap on the title");
            Tap(title.transform.Find("BtnTouchStart").gameObject);
        }

        /// <summary>
        /// The dialog on top, once it waits for input: a known one is answered with its button,
        /// any other is told once.
        /// </summary>
        private void AnswerDialog(UIManager ui)
        {
            DialogBase dialog = ui.NowOpenDialog;
            if (dialog == null || dialog == m_Dialog || dialog.GetNowScene() != DialogBase.DialogScene.WAIT)
            {
                return;
            }
            m_Dialog = dialog;
            string title = dialog.GetTitleLabelStr();
            int button;
            if (!s_Answers.TryGetValue(title, out button))
            {
                // a dialog of content of its own (a list) has no text
                Transform text = dialog.transform.Find("ScrollView/DetailMsg");
                m_Print("dialog \"" + title + "\" open, not answered: " + (text != null ? text.GetComponent<UILabel>().text : ""));
                return;
            }
            m_Print("dialog \"" + title + "\": button " + button);
            Tap(dialog.transform.Find("ButtonBase/Button" + button).gameObject);
        }

        /// <summary>A button of the footer.</summary>
        public void TapFooter(Wizard.Footer footer, Wizard.Footer.Kind kind)
        {
            m_Print("tap on the footer's " + kind + " button");
            Tap(footer._underButtons[(int)kind].gameObject);
        }

        /// <summary>The header's back button.</summary>
        public void TapBack(TopBar header)
        {
            m_Print("tap on the header's back button");
            Tap(header.BackButton.gameObject);
        }

        /// <summary>A first guide shown: its page turned by a tap, a second after the last, until it closes.</summary>
        private void TapFirstTips()
        {
            Wizard.FirstTips tips = UnityEngine.Object.FindObjectOfType<Wizard.FirstTips>();
            if (tips == null || Time.time - m_TipsTappedAt < 1f)
            {
                return;
            }
            m_TipsTappedAt = Time.time;
            m_Print("first guide: tap");
            Tap(tips.transform.Find("TapArea").gameObject);
        }

        /// <summary>The login bonus's skip button, once it shows.</summary>
        private void SkipLoginBonus(UIManager ui)
        {
            if (ui.GetCurrentScene() != UIManager.ViewScene.LoginBonus || ui.GetUIBase(UIManager.ViewScene.LoginBonus) == null)
            {
                return;
            }
            Transform skip = ui.GetUIBase(UIManager.ViewScene.LoginBonus).transform.Find("Common/_obj_skipBtn");
            if (skip != null && skip.gameObject.activeInHierarchy && skip != m_Skipped)
            {
                m_Skipped = skip;
                m_Print("login bonus: skip");
                Tap(skip.gameObject);
            }
        }

        /// <summary>The name input of a new player: a name typed into its input, then its confirm button.</summary>
        private void TypeName()
        {
            CreateNameDynamicView view = UnityEngine.Object.FindObjectOfType<CreateNameDynamicView>();
            if (view == null || view == m_NameView && m_NameViewSeenAt < 0f)
            {
                return;
            }
            if (view != m_NameView)
            {
                m_NameView = view;
                m_NameViewSeenAt = Time.time;
                m_Print("name input shown");
                return;
            }
            if (Time.time - m_NameViewSeenAt < 1f || IsBusy())
            {
                return;
            }
            m_NameViewSeenAt = -1f;
            UIInput input = view.GetComponentInChildren<UIInputWizard>();
            input.isSelected = true;
            input.value = "";
            input.Insert(Name);
            input.isSelected = false;
            m_Print("name typed: " + input.value + "; confirm");
            Tap(view.transform.Find("BtnCreate").gameObject);
        }
    }
}
