/*
 * Shows the size of an integer, without its sign, with a row of digit objects under the root
 * motion, each driven by its own motion whose label names the digit. SetRootMotionPath collects
 * the digit motions in order from the ones digit upward. UpdateDigits then plays each one's label
 * from the stored value and hides the leading zeros.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MELVEFEN.Main.Utility
{
    /// <summary>
    /// A number drawn with digit objects ("OBJ_typ_num00_00" is the ones, "_01" the tens, ...), each
    /// with a digit motion whose labels "0" to "9" show the digits.
    /// </summary>
    public class FlImageNumber : FlUIBase
    {
        private string         _numberObjectPath;
        private string         _numberMotionPath;
        private List<FlMotion> _digitMotionList = new List<FlMotion>();
        private int            _value;

        public int Value
        {
            get { return _value; }
        }

        public int DigitCount
        {
            get { return _digitMotionList.Count; }
        }

        public FlImageNumber(FlRoot root, GameObject rootObject, string motionPath = "MOT_", string numberObjectPath = "OBJ_typ_num00_", string numberMotionPath = "MOT_typ_num00") : base(root, rootObject, motionPath)
        {
            _title = "ImageNumber";
            _logColor = FlLog.ColorTypes.Olive;
            _numberObjectPath = numberObjectPath;
            _numberMotionPath = numberMotionPath;
            Create();
        }

        public override void SetRootMotionPath(GameObject rootObject, string motionPath)
        {
            base.SetRootMotionPath(rootObject, motionPath);
            // Cleared first so a new root never keeps digits from the old one; if the root is
            // missing, no digits are shown.
            _digitMotionList.Clear();
            if (!_exist)
            {
                return;
            }
            // The loop has no condition, so numbering must run on without gaps from 00: the first
            // missing object or motion ends the search.
            for (var i = 0; ; i++)
            {
                var digitObject = FlUtility.FindUI<FlObjectBase>(_root, _motion.GameObject, _numberObjectPath + i.ToString("00"), false);
                if (digitObject == null)
                {
                    break;
                }
                var digitMotion = FlUtility.FindUI<FlMotion>(_root, digitObject.GameObject, _numberMotionPath, false);
                if (digitMotion == null)
                {
                    break;
                }
                digitMotion.SetResetModeType(FlMotion.ResetModeTypes.None);
                _digitMotionList.Add(digitMotion);
            }
            UpdateDigits();
        }

        // 各桁のモーションに数字を反映(上の桁の0は隠す)
        private void UpdateDigits()
        {
            var rest = Mathf.Abs(_value);
            for (var i = 0; i < _digitMotionList.Count; i++)
            {
                var digitMotion = _digitMotionList[i];
                digitMotion.SetMotionPlay((rest % 10).ToString());
                // Example with four digits and value 305: the labels are 5, 0, 3 and 0, and only
                // the last is hidden; value 0 shows only the ones digit, and 12345 on three digits
                // shows 345.
                digitMotion.SetVisible(i == 0 || rest > 0);
                rest /= 10;
            }
        }

        public override void Release()
        {
            base.Release();
            _digitMotionList.Clear();
            _exist = false;
        }
    }
}
