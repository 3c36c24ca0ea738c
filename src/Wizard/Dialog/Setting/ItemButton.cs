/*
 * A setting-dialog row built from a button with a main sprite, a main label used as the row's
 * value, a sub-label, a sprite laid over the button and a separator line. Callers set each part
 * through small setters. Awake clears the label and hides the separator, so text or line state set
 * later takes effect. AddChangeCallback attaches handlers to the button's click list. SetToGrey
 * greys the whole row and disables the button, but keeps the separator ungreyed.
 */
using UnityEngine;

namespace Wizard.Dialog.Setting
{
    /// <summary>アイテム　ボタン</summary>
    public class ItemButton : Item
    {
        /// <summary>スプライト</summary>
        [SerializeField] private UISprite _sprite;
        /// <summary>ボタン</summary>
        [SerializeField] private UIButton _button;
        /// <summary>ラベル</summary>
        [SerializeField] private UILabel _label;
        /// <summary>ボタンに乗るスプライト</summary>
        [SerializeField] private UISprite _spriteOnButton;
        /// <summary>コライダー</summary>
        [SerializeField] private BoxCollider _collider;
        /// <summary>セパレートライン</summary>
        [SerializeField] private GameObject _separatorLineObj;
        /// <summary>サブラベル</summary>
        [SerializeField] private UILabel _subLabel;


        /// <summary>起動時処理</summary>
        private void Awake()
        {
            // GetValue returns an empty string until SetValue is called.
            _label.text = string.Empty;
            // The separator starts hidden; SetActive_SeparatorLine turns it on for rows that need
            // it.
            _separatorLineObj.SetActive(false);
        }


        /// <summary>どの位置にスプライトを配置するか設定します。</summary>
        public void SetSpritePos(Vector3 localPos)
        {
            _sprite.transform.localPosition = localPos;
        }

        /// <summary>どの位置にラベルを配置するか設定します。</summary>
        public void SetLabelPos(Vector3 localPos)
        {
            _label.transform.localPosition = localPos;
        }

        /// <summary>どの位置にサブラベルを配置するか設定します。</summary>
        public void SetSubLabelPos(Vector3 localPos)
        {
            _subLabel.transform.localPosition = localPos;
        }

        /// <summary>値を設定します。</summary>
        public void SetValue(string text)
        {
            _label.text = text;
        }

        /// <summary>サブラベルに値を設定します。</summary>
        public void SetSubLabelText(string text)
        {
            _subLabel.text = text;
        }

        /// <summary>値を取得します。</summary>
        public string GetValue()
        {
            return _label.text;
        }

        /// <summary>リソース名を設定します。</summary>
        public void SetSpriteName(string spriteName, bool isMakePixelPerfect, bool isCollisionResize)
        {
            _sprite.spriteName = spriteName;              //名前
            // The button's normal sprite is set to the same name, so when the button returns to
            // its normal state it shows this sprite rather than a different one.
            _button.normalSprite = spriteName;
            // Pixel-perfect sizing runs before the collider resize, so the collider picks up the
            // sprite's new native width and height.
            if (isMakePixelPerfect)
            {
                _sprite.MakePixelPerfect();          //ピクセルパーフェクト
            }
            if (isCollisionResize)
            {
                // The two-argument Vector3 leaves z at 0; for example, a 200x60 sprite gives a
                // collider of (200, 60, 0).
                _collider.size = new Vector3(_sprite.width, _sprite.height);  //コライダー
            }
        }

        /// <summary>
        /// ボタンを押下した際に表示されるスプライト名を設定します。
        /// </summary>
        public void SetSpriteNameOnPress(string spriteName)
        {
            _button.pressedSprite = spriteName;
        }
        /// <summary>
        /// ボタンに乗るスプライト名を設定します。
        /// </summary>
        public void SetSpriteOnButtonName(string spriteName, bool isMakePixelPerfect)
        {
            _spriteOnButton.spriteName = spriteName;
            if (isMakePixelPerfect)
            {
                _spriteOnButton.MakePixelPerfect();
            }
        }

        /// <summary>
        /// ボタンに乗るスプライトの配置位置を設定します。
        /// </summary>
        public void SetSpriteOnButtonPos(Vector3 localPos)
        {
            _spriteOnButton.transform.localPosition = localPos;
        }

        /// <summary>
        /// ボタンに乗るスプライトのオンオフを切り替えます。
        /// </summary>
        public void SetActive_SpriteOnButton(bool isActive)
        {
            // SetActive is called only when the requested state differs from the current one.
            if (_spriteOnButton.gameObject.activeSelf != isActive)
            {
                _spriteOnButton.gameObject.SetActive(isActive);
            }
        }


        /// <summary>変更時のコールバックを追加します。</summary>
        public override void AddChangeCallback(EventDelegate.Callback callback)
        {
            // Each call adds another handler to the button's onClick list, so every registered
            // callback runs on a click.
            EventDelegate.Add(_button.onClick, callback);
        }

        public override void SetActive_SeparatorLine(bool isActive)
        {
            _separatorLineObj.SetActive(isActive);
        }

        /// <summary>グレー表示にするかどうか</summary>
        public void SetToGrey(bool isGrey)
        {
            // Greying is applied to the whole row, including the separator under it.
            UIManager.SetObjectToGrey(this.gameObject, isGrey);
            // This must run after the row is greyed: it restores the separator's normal look.
            UIManager.SetObjectToGrey(_separatorLineObj, false);
            // Disabling the UIButton component stops its press handling while the row is grey;
            // passing false turns it back on.
            _button.enabled = !isGrey;
        }
    }
}
