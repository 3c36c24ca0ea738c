using UnityEngine;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.UI
{
    /// <summary>
    /// クラス情報UIの生成
    /// </summary>
    public static class ClassInfomationUICreator
    {
        /// <summary>
        /// The leader's one class takes the first place, with the hand count.
        /// </summary>
        private const int ORDER = 1;

        /// <summary>
        /// Makes the side's class information UI of its leader's class (a leader of no class has
        /// the hand count alone) and sets up its events. The effect returned loads it under parent
        /// and shows it; without a parent (a battle without its scene) it is not loaded.
        /// </summary>
        public static VfxBase Create(BattlePlayerBase player, Transform parent)
        {
            IClassInfomationUI ui = CreateUI(player);
            player.ClassInformationUIController = ui;
            ui.SetUpEvent(player);
            if (parent == null)
            {
                return NullVfx.GetInstance();
            }
            return SequentialVfxPlayer.Create(ui.LoadResources(parent, player.IsPlayer), InstantVfx.Create(() => ui.ShowInfomation()));
        }

        private static IClassInfomationUI CreateUI(BattlePlayerBase player)
        {
            View.IBattlePlayerView view = player.BattleView;
            switch (player.Class.BaseParameter.Clan)
            {
                case CardBasePrm.ClanType.ELF:
                    return new ElfInfomationUI(player, view, ORDER);
                case CardBasePrm.ClanType.ROYAL:
                    return new RoyalInfomationUI(player, view, ORDER);
                case CardBasePrm.ClanType.WITCH:
                    return new WitchInfomationUI(player, view, ORDER);
                case CardBasePrm.ClanType.DRAGON:
                    return new DragonInfomationUI(player, view, ORDER);
                case CardBasePrm.ClanType.NECRO:
                    return new NecromanceInfomationUI(player, view, ORDER);
                case CardBasePrm.ClanType.VAMPIRE:
                    return new VampireInfomationUI(player, view, ORDER);
                case CardBasePrm.ClanType.BISHOP:
                    return new BishopInfomationUI(player, view, player.Opponent.BattleView, ORDER);
                case CardBasePrm.ClanType.NEMESIS:
                    return new NemesisInfomationUI(player, view, ORDER);
                default:
                    return new ClassInfomationUIBase(player, ORDER);
            }
        }
    }
}
