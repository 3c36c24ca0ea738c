// The start's look at the battle's class information panels: each side's panel of its leader's
// class, which the battle makes and shows as it sets up its players, and the hand count beside it;
// what each shows is printed (the panel's labels, the hand count's number and colour).
using System.Linq;
using UnityEngine;
using Wizard.Battle.UI;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>Both sides' class information panels and hand counts, as they show on the player's turn.</summary>
        private void ClassInfomation(Player player)
        {
            Add("the class information panels", () => IsIdle(), () =>
            {
                foreach (BattlePlayerBase side in new BattlePlayerBase[] { Battle.BattlePlayer, Battle.BattleEnemy })
                {
                    IClassInfomationUI ui = side.ClassInformationUIController;
                    GameObject panel = ui.GetInfomationUI();
                    UILabel count = (UILabel)Field(ui, typeof(ClassInfomationUIBase), "_handCountLabel");
                    System.Console.WriteLine("class information, " + (side.IsPlayer ? "yours" : "the opponent's") + " (" + ui.GetType().Name + (panel.activeInHierarchy ? ", shown" : ", hidden") + "): "
                        + string.Join(", ", panel.GetComponentsInChildren<UILabel>().Select(l => (l.transform.parent == panel.transform ? "" : l.transform.parent.name + "/") + l.name + " " + l.text))
                        + "; hand count " + count.text + (count.gameObject.activeInHierarchy ? "" : " (hidden)") + " of " + side.HandCardList.Count + " cards, colour " + count.color);
                }
            });
        }
    }
}
