/*
 * Drives one scenario choice button. Init sets the label and click handler and leaves the plate
 * invisible and unclickable. Fadein tweens alpha from 0 to 1 and scale from zero to one, and
 * enables the collider only when the alpha tween ends. Both fadeouts disable the collider at once
 * and tween alpha to zero. Fadeout shrinks the plate to nothing, while FadeoutWhenChosen grows it
 * toward the planner-set scale.
 */
using UnityEngine;
using Cute;
using Defines;

namespace Wizard {
    /// <summary>
    /// シナリオ選択肢の一つを表す
    /// </summary>
    public class ScenarioChoicePlate : MonoBehaviour
    {
        #region [[SerializedField]]
        [SerializeField] UIWidget _widget;
        [SerializeField] TweenAlpha _tweenAlpha;
        [SerializeField] TweenScale _tweenScale;
        [SerializeField] UILabel _textLabel;
        [SerializeField] UIButton _button;
        [SerializeField] BoxCollider _buttonCollider;

        [Header("プランナー調整項目")]
        [SerializeField] float _fadeinDuration = 0.2f;
        [SerializeField] float _fadeoutDuration= 0.2f;
        /// <summary> プレートが選ばれたとき、 FadeoutWhenChosen のディレイ終了後、最終的にどこまで拡大させるか </summary>
        [SerializeField] float _fadeoutFinishScaleWhenChosen = 1.2f;
        #endregion

        #region メソッド
        public void Init(string text, System.Action clickCallback) {
            _textLabel.text = text;
            // Assigning onClick replaces any earlier handler, so calling Init again rebinds the
            // click instead of stacking handlers. The decide sound plays before the callback runs.
            UIEventListener.Get(_button.gameObject).onClick = go => {
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
                clickCallback.Call();
            };
            _widget.alpha = 0f;
            // The collider stays off until Fadein finishes, so clicks during the appear animation
            // are ignored.
            _buttonCollider.enabled = false;
        }

        public void Fadein(System.Action finishCallback = null)
        {
            // アルファ値変更
            PlayTweenAlpha(0f, 1f, _fadeinDuration, () => {
                // This runs from the alpha tween's finish callback, which makes the plate
                // clickable only once it is fully visible.
                _buttonCollider.enabled = true;
                finishCallback.Call();
            });

            // スケール変更
            PlayTweenScale(Vector3.zero, Vector3.one, _fadeinDuration);
        }

        public void Fadeout(System.Action finishCallback = null)
        {
            FadeoutCommon(0f, finishCallback);
        }

        public void FadeoutWhenChosen(System.Action finishCallback = null)
        {
            // With the default 1.2, the chosen plate grows from scale 1 to 1.2 while fading out
            // over _fadeoutDuration.
            FadeoutCommon(_fadeoutFinishScaleWhenChosen, finishCallback);
        }

        private void FadeoutCommon(float finishScale, System.Action finishCallback)
        {
            // The collider is disabled before the tweens start, so the plate cannot be clicked
            // again while it fades.
            _buttonCollider.enabled = false;
            // アルファ値変更
            PlayTweenAlpha(1f, 0f, _fadeoutDuration, finishCallback);

            // スケール変更
            PlayTweenScale(Vector3.one, Vector3.one * finishScale, _fadeoutDuration);
        }

        private void PlayTweenAlpha(float from, float to, float duration, System.Action finishCallback = null)
        {
            _tweenAlpha.from = from;
            _tweenAlpha.to = to;
            _tweenAlpha.duration = duration;
            // The tween is reset to its start before playing, so a new fade always begins from the
            // given from value, even if an earlier tween was still running.
            _tweenAlpha.ResetToBeginning();
            _tweenAlpha.PlayForward();
            // Only the alpha tween receives the caller's callback in this class; the scale tween
            // is always started without one.
            _tweenAlpha.SetOnFinished( new EventDelegate.Callback( ()=>finishCallback.Call() ) );
        }

        private void PlayTweenScale(Vector3 from, Vector3 to, float duration, System.Action finishCallback = null)
        {
            _tweenScale.from = from;
            _tweenScale.to = to;
            _tweenScale.duration = duration;
            _tweenScale.ResetToBeginning();
            _tweenScale.PlayForward();
            _tweenScale.SetOnFinished( new EventDelegate.Callback( ()=>finishCallback.Call() ) );
        }
        #endregion
    }
}
