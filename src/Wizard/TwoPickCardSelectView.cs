/*
 * Holds the scene references for a two-pick card selection screen: the class panel, the deck
 * button, the per-card select buttons and card parents, the title panel, the deck info objects, a
 * cost curve component and a deck type label. It has no behaviour of its own.
 */
using UnityEngine;

namespace Wizard
{
    /// <summary>
    /// 2ピックのカード選択画面View
    /// </summary>
    public class TwoPickCardSelectView : MonoBehaviour
    {
        [Rename("UIアセット")]
        public GameObject BaseObj;

        [Rename("職業のチェアオブジェクト")]
        public NguiObjs ClassObj;

        [Rename("デッキボタンオブジェクト")]
        public NguiObjs DeckBtnObj;

        [Rename("選択ボタンオブジェクト")]
        public NguiObjs[] SelectBtnObjs;

        [Rename("キャラクターカード親")]
        public GameObject[] CardContainer;

        [Rename("職業タイトルパネル")]
        public UIPanel TitlePanel;

        [Rename("デッキ情報UIオブジェクト")]
        public NguiObjs DeckInfoObjs;

        [TypeRef(typeof(CostCurveUI), true)]
        public CostCurveUI CostCurveClass;

        [Rename("職業からチェアの移動先の位置補正")]
        public GameObject[] CardTweenTarget;

        [Rename("デッキタイプ名ラベル")]
        public UILabel DeckTypeNameLabel;
    }
}
