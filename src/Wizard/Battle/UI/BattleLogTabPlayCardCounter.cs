/*
 * Keeps three running counts of played cards (units, spells and fields) and writes each count to
 * its label when it is incremented. The counts start at zero and only increase. A label is not
 * touched until its first increment.
 */
using UnityEngine;

namespace Wizard.Battle.UI
{
    public class BattleLogTabPlayCardCounter : MonoBehaviour
    {
        private int _unitCount;
        private int _spellCount;
        private int _fieldCount;

        [SerializeField]
        private UILabel _unitCountLabel;
        [SerializeField]
        private UILabel _spellCountLabel;
        [SerializeField]
        private UILabel _fieldCountLabel;

        public void AddUnitCount()
        {
            // The count is incremented first, so the label shows the new total, starting at "1".
            ++_unitCount;
            _unitCountLabel.text = _unitCount.ToString();
        }

        public void AddSpellCount()
        {
            ++_spellCount;
            _spellCountLabel.text = _spellCount.ToString();
        }

        public void AddFieldCount()
        {
            ++_fieldCount;
            _fieldCountLabel.text = _fieldCount.ToString();
        }
    }
}
