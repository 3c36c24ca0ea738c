using System.Collections.Generic;

namespace Wizard
{
    /// <summary>
    /// The battle options of the PC controls: the mouse shortcuts that play, evolve or open the
    /// detail panel, and the size of the battle's detail panel. Each is kept in the player's
    /// preferences.
    /// </summary>
    public class OptionSettingWindow
    {
        /// <summary>What plays or evolves a card besides dragging it.</summary>
        public enum Shortcut
        {
            None,
            DoubleClick,
        }

        /// <summary>What opens a card's detail panel.</summary>
        public enum ShortcutDetail
        {
            Auto,
            RBM,
            MiddleClick,
            DoubleClick,
            LongPress,
        }

        private static readonly KeyValuePair<string, int> SHORTCUT_PLAY = new KeyValuePair<string, int>("OPTION_SHORTCUT_PLAY", (int)Shortcut.DoubleClick);
        private static readonly KeyValuePair<string, int> SHORTCUT_EVOLUTION = new KeyValuePair<string, int>("OPTION_SHORTCUT_EVOLUTION", (int)Shortcut.DoubleClick);
        private static readonly KeyValuePair<string, int> SHORTCUT_DETAIL_PANEL = new KeyValuePair<string, int>("OPTION_SHORTCUT_DETAIL_PANEL", (int)ShortcutDetail.RBM);
        private static readonly KeyValuePair<string, int> BATTLE_DETAIL_PANEL_SIZE = new KeyValuePair<string, int>("OPTION_BATTLE_DETAIL_PANEL_SIZE", 100);

        public static Shortcut ShortcutPlay
        {
            get { return (Shortcut)PlayerPrefsWrapper.GetValue(SHORTCUT_PLAY); }
        }

        public static Shortcut ShortcutEvolution
        {
            get { return (Shortcut)PlayerPrefsWrapper.GetValue(SHORTCUT_EVOLUTION); }
        }

        public static ShortcutDetail ShortcutDetailPanel
        {
            get { return (ShortcutDetail)PlayerPrefsWrapper.GetValue(SHORTCUT_DETAIL_PANEL); }
        }

        /// <summary>The size of the battle's detail panel, in percent of its full size.</summary>
        public static float GetBattleDetailPanelSizePercent()
        {
            return PlayerPrefsWrapper.GetValue(BATTLE_DETAIL_PANEL_SIZE);
        }
    }
}
