/*
 * Holds serialized references for one selectable entry: a root for its card object, a label for
 * the owned count and a decision button, all exposed read-only.
 */
using UnityEngine;

namespace Wizard
{
    /// <summary>
    /// シキガミ選択ダイアログの、シキガミに対応した表示オブジェクト
    /// </summary>
    public class CardSelectDialogObject : MonoBehaviour
    {
        [SerializeField] private GameObject _cardObjectRoot;
        public GameObject CardObjectRoot => _cardObjectRoot;

        [SerializeField] private UILabel _possessionNumLabel;
        public UILabel PossessionNumLabel => _possessionNumLabel;

        [SerializeField] private UIButton _decisionButton;
        public UIButton DecisionButton => _decisionButton;
    }
}
