/*
 * Play card log tab: adds a per-type counter on top of the card log. Show replaces the title set
 * by the base class. The first entry moves the counter into the grid, and every entry adds to both
 * the counter labels and the data tallies.
 */
using UnityEngine;

namespace Wizard.Battle.UI
{
    public class BattleLogTabPlayCardLog : BattleLogTabCardLog
    {
        [SerializeField]
        private BattleLogTabPlayCardCounter _cardCounter;

        /// <summary>
        /// Tallies unit, spell and field cards alongside the counter labels.
        /// </summary>
        public BattleResultUIController.PlayCardData data = new BattleResultUIController.PlayCardData();

        public override void Show()
        {
            base.Show();
            MainPanelTitle.text = Data.SystemText.Get("Battle_0500");
        }

        public override void OnAddItem(BattleCardBase card)
        {
            // The flag is read before the base call, because the base call clears it on the first
            // entry.
            var wasFirstAddItem = _firstAddItem;

            base.OnAddItem(card);

            if (wasFirstAddItem == true)
            {
                _cardCounter.gameObject.SetActive(true);
                // The counter is moved into the log grid and laid out with the entries.
                _cardCounter.transform.SetParent(this.LogGrid.transform);

                this.SortLogItem();
                this.ScrollView.ResetPosition();
            }

            // Unit and spell counts exclude each other. A field card is counted independently, so
            // one card can add to the field count as well.
            if (card.IsUnit)
            {
                _cardCounter.AddUnitCount();
                data.NormalCardCnt++;
            }
            else if (card.IsSpell)
            {
                _cardCounter.AddSpellCount();
                data.SpellCardCnt++;
            }

            if (card.IsField)
            {
                _cardCounter.AddFieldCount();
                data.FieldCardCnt++;
            }
        }
    }
}
