/*
 * A settings slider row that shows the slider value scaled to a whole number from 0 to 10 and
 * plays a slide sound when that number changes through the user's input. `SetValue` marks the next
 * change callback as programmatic, so setting a value from code does not play a sound. Change
 * callbacks go straight into the slider's `onChange` list, and `SetLooks` switches the gauge and
 * thumb sprites between their on and off variants.
 */
using UnityEngine;

namespace Wizard.Dialog.Setting
{
    /// <summary>
    /// ゲーム設定のスライダー項目
    /// </summary>
    public class ItemSlider : Item
    {
        [SerializeField]
        private SettingBase m_parant;

        [SerializeField]
        private UILabel m_titleLabel;

        [SerializeField]
        private UILabel m_valueLabel;

        [SerializeField]
        private UISlider m_slider;

        [SerializeField]
        private UISprite m_foregroundSprite;

        [SerializeField]
        private UISprite _foregroundEdgeSprite;

        [SerializeField]
        private UISprite m_thumbSprite;

        [SerializeField]
        private GameObject m_separatorLineObj;

        [SerializeField]
        private UISprite m_backgroundSprite;

        [SerializeField]
        public UILabel m_NtSimpleEffectTips;

        [SerializeField]
        private GameObject m_questionMarkObj;

        private const string FOREGROUND_ON_SPRITE_NAME = "gauge_blue_bottom";

        private const string FOREGROUND_OFF_SPRITE_NAME = "gauge_gray_bottom";

        private const string FOREGROUND_EDGE_ON_SPRITE_NAME = "gauge_blue_edge";

        private const string FOREGROUND_EDGE_OFF_SPRITE_NAME = "gauge_gray_edge";

        private const string THUMB_ON_SPRITE_NAME = "btn_gauge_on";

        private const string THUMB_OFF_SPRITE_NAME = "btn_gauge_off";

        /// <summary>
        /// False after `SetValue`; the first change callback that follows only sets it back to true
        /// without playing a sound.
        /// </summary>
        private bool m_isPlaySe;

        /// <summary>
        /// Invoked when the question-mark object is clicked; set through `SetQuestionMarkCallback`.
        /// </summary>
        private System.Action onQuestionMarkClick;

        private void Awake()
        {
            // The value label starts empty, so the first change callback always sees the value as
            // changed.
            this.m_titleLabel.text = string.Empty;
            this.m_valueLabel.text = string.Empty;
            this.m_separatorLineObj.SetActive(false);
            this.AddChangeCallback(delegate ()
            {
                // Shows the value rounded up after scaling by ten, for example 0.35 becomes 3.5
                // and is shown as "4".
                string text = Mathf.CeilToInt(this.m_slider.value * 10f).ToString();
                bool isValueChanged = this.m_valueLabel.text != text;
                this.m_valueLabel.text = text;
                if (this.m_isPlaySe)
                {
                    // Sound plays only when the displayed integer changes, not on every small
                    // slider movement.
                    if (isValueChanged)
                    {
                        GameMgr.GetIns().GetSoundMgr().PlaySe(global::Se.TYPE.SYS_BAR_SLIDE);
                    }
                    return;
                }
                this.m_isPlaySe = true;
            });
            if (this.m_NtSimpleEffectTips)
            {
                this.m_NtSimpleEffectTips.gameObject.SetActive(false);
            }
        }

        public void SetValue(float value)
        {
            this.m_slider.value = value;
            this.m_isPlaySe = false;
        }

        public float GetValue()
        {
            return this.m_slider.value;
        }

        public void SetTitleLabel(string title)
        {
            this.m_titleLabel.text = title;
        }

        public void SetLooks(bool isOn)
        {
            this.m_foregroundSprite.spriteName = (isOn ? "gauge_blue_bottom" : "gauge_gray_bottom");
            this._foregroundEdgeSprite.spriteName = (isOn ? "gauge_blue_edge" : "gauge_gray_edge");
            this.m_thumbSprite.spriteName = (isOn ? "btn_gauge_on" : "btn_gauge_off");
        }

        public override void AddChangeCallback(EventDelegate.Callback callback)
        {
            // Adds to the slider's own `onChange` list, so callbacks run together with the label
            // update registered in `Awake`.
            EventDelegate.Add(this.m_slider.onChange, callback);
        }

        public void DoOnChange()
        {
            // Runs every `onChange` callback by hand, for example to refresh the label after the
            // value has been set.
            if (this.m_slider != null)
            {
                EventDelegate.Execute(this.m_slider.onChange);
            }
        }

        public void AddDragFinishedCallback(UIProgressBar.OnDragFinished callback)
        {
            this.m_slider.onDragFinished += callback;
        }

        public override void SetActive_SeparatorLine(bool isActive)
        {
            this.m_separatorLineObj.SetActive(isActive);
        }

        public void SetScrollView(UIScrollView view)
        {
            // Expects a `UIDragScrollView` under the slider; it is enabled and linked to the view
            // but with `_dragEnabled` false.
            UIDragScrollView dragScrollView = this.m_slider.gameObject.GetComponentInChildren<UIDragScrollView>();
            dragScrollView.enabled = true;
            dragScrollView._dragEnabled = false;
            dragScrollView.scrollView = view;
        }

        public void SetSliderSteps(int steps)
        {
            // Passed straight to NGUI's `numberOfSteps`, which limits the slider to that many
            // evenly spaced positions.
            this.m_slider.numberOfSteps = steps;
        }

        public void SetEffectBackGroud(string spriteName)
        {
            this.m_backgroundSprite.spriteName = spriteName;
        }

        public void SetQuestionMarkCallback(System.Action inCallback)
        {
            this.onQuestionMarkClick = inCallback;
            // Setting a callback also shows the question mark; calling again replaces the earlier
            // callback and click handler.
            this.m_questionMarkObj.SetActive(true);
            UIEventListener.Get(this.m_questionMarkObj).onClick = delegate (GameObject go)
            {
                if (this.onQuestionMarkClick != null)
                {
                    this.onQuestionMarkClick();
                }
            };
        }
    }
}
