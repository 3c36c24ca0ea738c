/*
 * Deferred updates for one number label on a card. Each object holds a label getter and the new
 * value, and Exec writes that value. The simple form only sets the text. The scale form also pops
 * the label up and back when the value changes. The colour form additionally recolours the text
 * and its outline through supplied colour functions before the scale step. Every Exec returns
 * early when the getter yields null.
 */
using UnityEngine;

namespace Wizard.Battle.View.Vfx
{
    public abstract class RefreshCardParamBase
    {
        /// <summary>
        /// The label is fetched through this delegate on each use, so an update can be created
        /// before the label exists.
        /// </summary>
        public delegate UILabel FuncGetLabel();
        protected readonly FuncGetLabel _funcGetLabel;
        protected int _newParam;

        public abstract void Exec();
        public abstract void InitAnim();

        public RefreshCardParamBase(FuncGetLabel funcGetLabel, int newParam)
        {
            _funcGetLabel = funcGetLabel;
            _newParam = newParam;
        }

        /// <summary>
        /// Lets a pending update be retargeted to another value before Exec runs.
        /// </summary>
        public void SetNewParam(int newParam)
        {
            _newParam = newParam;
        }

        public int GetNewParam()
        {
            return _newParam;
        }
    }

    public class RefreshCardParamSimple : RefreshCardParamBase
    {
        public RefreshCardParamSimple(FuncGetLabel funcGetLabel, int newParam) : base(funcGetLabel, newParam)
        {
        }

        public override void Exec()
        {
            if (_funcGetLabel() == null)
            {
                return;
            }
            _funcGetLabel().text = _newParam.ToString();
        }

        public override void InitAnim()
        {
        }
    }

    public class RefreshCardParamScale : RefreshCardParamSimple
    {
        /// <summary>
        /// The label grows to 1.43 times its cached default scale in 0.1 s, then shrinks back over
        /// the next 0.1 s.
        /// </summary>
        private const float SCALEUP_TIME = 0.1f;
        private const float SCALEDOWN_TIME = 0.1f;
        private const float SCALE = 1.43f;

        private readonly bool _isUpdateForce;

        public RefreshCardParamScale(FuncGetLabel funcGetLabel, int newParam = 0, bool isUpdateForce = false) : base(funcGetLabel, newParam)
        {
            _isUpdateForce = isUpdateForce;
        }

        public override void Exec()
        {
            if (_funcGetLabel() == null)
            {
                return;
            }
            // Scaling is decided before base.Exec, because IsNeedScale compares the label's
            // current text with the new value, and base.Exec overwrites that text.
            UpdateScale();
            base.Exec();
        }

        private void UpdateScale()
        {
            var label = _funcGetLabel();
            if (IsNeedScale(label))
            {
                // Any running tween on the label is stopped first. The base scale comes from
                // LabelScaleCache, which is added if missing, so repeated pops start from the
                // cached default rather than a mid-tween size.
                iTween.Stop(label.gameObject);
                Vector3 BaseScale = label.gameObject.AddMissingComponent<LabelScaleCache>().ScaleDefault;
                iTween.ScaleTo(label.gameObject, iTween.Hash("scale", BaseScale * SCALE, "time", SCALEUP_TIME, "islocal", true, "easetype", iTween.EaseType.easeOutQuad));
                iTween.ScaleTo(label.gameObject, iTween.Hash("scale", BaseScale, "time", SCALEDOWN_TIME, "islocal", true, "easetype", iTween.EaseType.easeInQuad, "delay", SCALEUP_TIME));
            }
        }

        private bool IsNeedScale(UILabel label)
        {
            // No pop happens during battle recovery or on a null label. Otherwise the label pops
            // when _isUpdateForce is set, or when its text differs from the new value.
            if (BattleManagerBase.GetIns().IsRecovery)
            {
                return false;
            }
            if (null == label)
            {
                return false;
            }
            if (_isUpdateForce)
            {
                return true;
            }
            if (label.text != _newParam.ToString())
            {
                return true;
            }
            return false;
        }

        // 強制的にレイアウトを更新する場合に使用するスケールの初期化処理
        public override void InitAnim()
        {
            // Stops any pop and snaps the label back to its cached default scale. Unlike Exec,
            // this does not check for a null label.
            var label = _funcGetLabel();
            iTween.Stop(label.gameObject);
            label.transform.localScale = label.gameObject.AddMissingComponent<LabelScaleCache>().ScaleDefault;
        }
    }

    public class RefreshCardParamScaleColor : RefreshCardParamScale
    {
        /// <summary>
        /// Both colour functions receive the base, new and max values, in that order.
        /// </summary>
        public delegate Color FuncGetTextColor(int baseParam, int newParam, int maxParam);
        public delegate Color FuncGetFrameColor(int baseParam, int newParam, int maxParam);

        private readonly int _maxParam;
        private readonly int _baseParam;
        private readonly FuncGetTextColor _funcGetTextColor;
        private readonly FuncGetFrameColor _funcGetFrameColor;

        public RefreshCardParamScaleColor(FuncGetLabel funcGetLabel, int newParam, int maxParam, int baseParam, bool isUpdateForce, FuncGetTextColor funcGetTextColor, FuncGetFrameColor funcGetFrameColor)
             : base(funcGetLabel, newParam, isUpdateForce)
        {
            _maxParam = maxParam;
            _baseParam = baseParam;
            _funcGetTextColor = funcGetTextColor;
            _funcGetFrameColor = funcGetFrameColor;
        }

        public override void Exec()
        {
            if (_funcGetLabel() == null)
            {
                return;
            }

            // Colours are set on every Exec, even when the text does not change, before the scale
            // and text steps.
            UpdateColor();
            base.Exec();
        }

        private void UpdateColor()
        {
            var label = _funcGetLabel();
            label.color = _funcGetTextColor(_baseParam, _newParam, _maxParam);
            label.effectColor = _funcGetFrameColor(_baseParam, _newParam, _maxParam);
        }
    }
}
