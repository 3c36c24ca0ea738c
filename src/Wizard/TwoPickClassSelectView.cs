/*
 * Holds the scene references for the two-pick leader selection screen, which
 * TwoPickClassSelectBase reads from its own GameObject.
 */
using UnityEngine;

namespace Wizard
{
    /// <summary>
    /// CTC2ピック（前衛）のクラス選択画面View
    /// </summary>
    public class TwoPickClassSelectView : MonoBehaviour
    {
        [SerializeField, Rename("タイトル")]
        public NguiObjs TitleObj;
        /// <summary>
        /// Expected to hold CLASS_MAX panels; the base class indexes them by position.
        /// </summary>
        [SerializeField, Rename("職業リスト")]
        public NguiObjs[] ClassObjs;
        [SerializeField, Rename("職業選択用ベース")]
        public GameObject ChoiceBaseObject;
        [SerializeField, Rename("職業選択用說明文")]
        public UILabel ChoiceClassInfoLabel;
        [SerializeField, Rename("決定ボタン", "戻るボタンとしても動く")]
        public UIButton DecideButton;
        [SerializeField, Rename("スクリーンボタン")]
        public UIButton ImageButton;
    }
}
