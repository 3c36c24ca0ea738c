/*
 * One log line, holding a description label and a value label that SetDescValue fills together.
 * SetActiveSepatator shows or hides the normal separator.
 */
using UnityEngine;

namespace Wizard.Battle.UI
{
    /// <summary>
    /// バトルログの情報ライン、説明欄と情報欄の項目を示すクラス
    /// </summary>
    public class BattleLogInfoItem : MonoBehaviour
    {
        [SerializeField] private UILabel _description;
        [SerializeField] private UILabel _value;
        [SerializeField] public GameObject _widget;
        [SerializeField] public GameObject _summon;
        [SerializeField] public GameObject _normalSeparator;
        public GameObject FusionAliment = null;
        public void SetDescValue(string desc, string value)
        {
            _description.text = desc;
            _value.text = value;
        }
        public void SetActiveSepatator(bool active)
        {
            _normalSeparator.SetActive(active);
        }
    }
}
