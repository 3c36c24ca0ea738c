/*
 * A setting-dialog row that shows one text label as its value, plus a separator line. Awake clears
 * the label and hides the line. SetValue and GetValue write and read the label text. Change
 * callbacks passed to this row are ignored.
 */
using UnityEngine;

namespace Wizard.Dialog.Setting
{
    /// <summary>
    /// 設定情報アイテム ラベル
    /// </summary>
    public class ItemLabel : Item
    {
        /// <summary>親</summary>
        [SerializeField] private SettingBase _parant;
        /// <summary>ラベル</summary>
        [SerializeField] private UILabel _label;
        /// <summary>セパレートライン</summary>
        [SerializeField] private GameObject _separatorLineObj;


        /// <summary>起動時処理</summary>
        private void Awake()
        {
            // GetValue returns an empty string until SetValue is called.
            _label.text = string.Empty;
            _separatorLineObj.SetActive(false);
        }


        /// <summary>値を設定します。</summary>
        public void SetValue(string text)
        {
            _label.text = text;
        }

        /// <summary>値を取得します。</summary>
        public string GetValue()
        {
            return _label.text;
        }


        /// <summary>変更時のコールバックを追加します。</summary>
        public override void AddChangeCallback(EventDelegate.Callback callback)
        {
        }

        public override void SetActive_SeparatorLine(bool isActive)
        {
            // Shows or hides the line that Awake hid.
            _separatorLineObj.SetActive(isActive);
        }
    }
}
