/*
 * Drives one row of the game settings screen built around an NGUI toggle. Callers set the title,
 * state texts, sprites and looks, and they read or set the value. Awake clears the title and hides
 * the separator and state label. It also hooks UpdateStateText onto the toggle's change event, so
 * the state label shows the on or off text after each notified change. SetValue and SetStateText
 * also refresh the label directly. Callbacks given to AddChangeCallback join that same onChange
 * list.
 */
using UnityEngine;

namespace Wizard.Dialog.Setting
{
    /// <summary>
    /// ゲーム設定のトグル項目
    /// </summary>
    public class ItemToggle : Item
    {
        /// <summary>タイトル</summary>
        [SerializeField] private UILabel _title;
        /// <summary>トグル</summary>
        [SerializeField] private UIToggle _toggle;
        /// <summary>行のボタン</summary>
        [SerializeField] private UIButton _button;
        /// <summary>オンの時のスプライト</summary>
        [SerializeField] private UISprite _onSprite;
        /// <summary>オフの時のスプライト</summary>
        [SerializeField] private UISprite _offSprite;
        /// <summary>トグルのコライダー</summary>
        [SerializeField] private BoxCollider _collider;
        /// <summary>オン・オフの状態を示すラベル</summary>
        [SerializeField] private UILabel _stateLabel;
        /// <summary>セパレートライン</summary>
        [SerializeField] private GameObject _separatorLineObj;

        /// <summary>
        /// These are the texts the state label shows for on and off. Both start empty until
        /// SetStateText gives them.
        /// </summary>
        private string _stateOnText = string.Empty;
        private string _stateOffText = string.Empty;

        private void Awake()
        {
            // Starts the row bare: no title, no separator, and the state label (optional in this
            // row) hidden until SetActive_StateText shows it.
            _title.text = string.Empty;
            _separatorLineObj.SetActive(false);
            if (_stateLabel != null)
            {
                _stateLabel.gameObject.SetActive(false);
            }
            // The state text follows every change, notified or not (see SetValue).
            EventDelegate.Add(_toggle.onChange, UpdateStateText);
        }

        /// <summary>
        /// Turns the toggle on or off. With isNotify false the change callbacks do not run, so
        /// toggles that set each other do not loop.
        /// </summary>
        public void SetValue(bool value, bool isNotify = true)
        {
            // UpdateStateText is called here as well because onChange does not fire when isNotify
            // is false, and the label would otherwise keep the old text.
            _toggle.Set(value, isNotify);
            UpdateStateText();
        }

        public bool GetValue()
        {
            return _toggle.value;
        }

        public void SetTitleLabel(string title)
        {
            _title.text = title;
        }

        public void SetTitleTextLocalPos(Vector3 localPos)
        {
            _title.transform.localPosition = localPos;
        }

        public void SetToggleLocalPos(Vector3 localPos)
        {
            _toggle.transform.localPosition = localPos;
        }

        /// <summary>オン・オフそれぞれの状態テキストを設定します。</summary>
        public void SetStateText(string onText, string offText)
        {
            _stateOnText = onText;
            _stateOffText = offText;
            UpdateStateText();
        }

        public void SetActive_StateText(bool isActive)
        {
            _stateLabel.gameObject.SetActive(isActive);
        }

        public void SetStateTextLocalPos(Vector3 localPos)
        {
            _stateLabel.transform.localPosition = localPos;
        }

        public void SetSpriteONName(string spriteName, bool isMakePixelPerfect, bool isCollisionResize)
        {
            SetSprite(_onSprite, spriteName, isMakePixelPerfect, isCollisionResize);
        }

        public void SetSpriteOFFName(string spriteName, bool isMakePixelPerfect, bool isCollisionResize)
        {
            SetSprite(_offSprite, spriteName, isMakePixelPerfect, isCollisionResize);
        }

        private void SetSprite(UISprite sprite, string spriteName, bool isMakePixelPerfect, bool isCollisionResize)
        {
            // MakePixelPerfect resizes the widget to the sprite's own size first, so the collider
            // resize below uses that size. For example, a 60 by 40 sprite gives a collider of 60,
            // 40, 0.
            sprite.spriteName = spriteName;
            if (isMakePixelPerfect)
            {
                sprite.MakePixelPerfect();
            }
            if (isCollisionResize)
            {
                // Both the on and off sprites share this one collider, so it keeps the size of
                // whichever sprite was last set with isCollisionResize.
                _collider.size = new Vector3(sprite.width, sprite.height);
            }
        }

        /// <summary>行のボタンとしての反応（押下時の色変化など）の有無</summary>
        public void SetButtonEnable(bool isEnable)
        {
            // The row button is optional, so rows without one ignore this call.
            if (_button != null)
            {
                _button.enabled = isEnable;
            }
        }

        /// <summary>トグルを隠すかどうか（隠すと行ごと表示されません）</summary>
        public void SetToggleHide(bool isHide)
        {
            gameObject.SetActive(!isHide);
        }

        /// <summary>トグルを通常表示にするか、グレー表示にするか</summary>
        public void SetToggleLooks(bool isNormal)
        {
            // The flag is inverted because SetObjectToGrey takes whether to grey the object out.
            UIManager.SetObjectToGrey(_toggle.gameObject, !isNormal);
        }

        /// <summary>ラベルを通常表示にするか、グレー表示にするか</summary>
        public void SetLabelLooks(bool isNormal)
        {
            UIManager.SetObjectToGrey(_title.gameObject, !isNormal);
            if (_stateLabel != null)
            {
                UIManager.SetObjectToGrey(_stateLabel.gameObject, !isNormal);
            }
        }

        /// <summary>
        /// Both overloads add to the same onChange list as the state-text hook. These callbacks run
        /// on taps and on SetValue with notification, but not when isNotify is false.
        /// </summary>
        public override void AddChangeCallback(EventDelegate.Callback callback)
        {
            EventDelegate.Add(_toggle.onChange, callback);
        }

        public void AddChangeCallback(EventDelegate callback)
        {
            EventDelegate.Add(_toggle.onChange, callback);
        }

        public override void SetActive_SeparatorLine(bool isActive)
        {
            _separatorLineObj.SetActive(isActive);
        }

        public void SetScrollView(UIScrollView view)
        {
            // Adds a UIDragScrollView to the toggle only if it lacks one, so dragging on the
            // toggle scrolls the given view. A later call just points it at the new view.
            NGUITools.AddMissingComponent<UIDragScrollView>(_toggle.gameObject).scrollView = view;
        }

        private void UpdateStateText()
        {
            if (_stateLabel != null)
            {
                // Reads the toggle's current value, so the text is right whichever path changed
                // it.
                _stateLabel.text = GetValue() ? _stateOnText : _stateOffText;
            }
        }
    }
}
