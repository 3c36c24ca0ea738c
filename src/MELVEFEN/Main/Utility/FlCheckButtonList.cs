/*
 * Finds numbered check buttons under the motion, wraps each as an FlCheckButton, and keeps one
 * checked at an index clamped to the visible count. The buttons are rebuilt whenever the root
 * motion path is set, and the current index is kept. A touch check runs OnCheck, which unchecks
 * the rest and reports ActionOnCheck. SetIndex and SetCount change the check but do not call
 * ActionOnCheck themselves.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MELVEFEN.Main.Utility
{
    /// <summary>
    /// A row of check buttons ("OBJ_btn_checkButton00_00", "_01", ...) of which one is checked, like
    /// a page indicator. Checking one by touch unchecks the others and reports ActionOnCheck.
    /// </summary>
    public class FlCheckButtonList : FlUIBase
    {
        private string              _checkButtonObjectPath;
        private List<FlCheckButton> _checkButtonList = new List<FlCheckButton>();
        /// <summary>
        /// Number of visible buttons; never more than the number found.
        /// </summary>
        private int                 _count;
        private int                 _currentIndex;

        public Action ActionOnCheck { get; set; }

        public int CurrentIndex
        {
            get { return _currentIndex; }
        }

        public int Count
        {
            get { return _count; }
        }

        public List<FlCheckButton> CheckButtonList
        {
            get { return _checkButtonList; }
        }

        public FlCheckButtonList(FlRoot root, GameObject rootObject, Camera camera, string motionPath = "MOT_", string checkButtonObjectPath = "OBJ_btn_checkButton00_") : base(root, rootObject, motionPath)
        {
            _title = "CheckButtonList";
            _logColor = FlLog.ColorTypes.Magenta;
            _camera = camera;
            _checkButtonObjectPath = checkButtonObjectPath;
            Create();
        }

        public override void SetRootMotionPath(GameObject rootObject, string motionPath)
        {
            base.SetRootMotionPath(rootObject, motionPath);
            CreateCheckButtons();
        }

        // チェックボタンを番号順に探して作る
        private void CreateCheckButtons()
        {
            // Old buttons are released first, so a rebuild does not add duplicates.
            ReleaseCheckButtons();
            if (!_exist)
            {
                return;
            }
            // Stops at the first missing number. Suffixes come from i.ToString("00"), giving "00",
            // "01" and so on, so with 00, 01 and 03 present only two buttons are made. From 100
            // on, the suffix has three digits.
            for (var i = 0; ; i++)
            {
                var buttonObject = FlUtility.FindUI<FlObjectBase>(_root, _motion.GameObject, _checkButtonObjectPath + i.ToString("00"), false);
                if (buttonObject == null)
                {
                    break;
                }
                var checkButton = new FlCheckButton(_root, buttonObject.GameObject, _camera, "MOT_", "OBJ_hit");
                // A button whose motion does not exist also ends the search.
                if (!checkButton.Exist)
                {
                    break;
                }
                // Copied because the for variable is shared by all iterations, so a lambda
                // capturing i would see its final value.
                var index = i;
                checkButton.ActionCheckStart += () => OnCheck(index);
                _checkButtonList.Add(checkButton);
            }
            _count = _checkButtonList.Count;
            // Reclamps the kept index to the new count.
            SetIndex(_currentIndex);
        }

        // タッチでチェックされたボタン以外を外す
        private void OnCheck(int index)
        {
            _currentIndex = index;
            for (var i = 0; i < _checkButtonList.Count; i++)
            {
                // Only buttons that are still checked are unchecked; the touched one is left as it
                // is.
                if (i != index && _checkButtonList[i].GetCheck())
                {
                    _checkButtonList[i].SetCheck(false, true);
                }
            }
            ExecuteAction(ActionOnCheck, true);
            SetLog("ActionOnCheck " + index);
        }

        // 表示するボタンの数
        public void SetCount(int count)
        {
            // E.g. with 5 buttons found, SetCount(8) gives 5 and SetCount(-1) gives 0.
            _count = Mathf.Clamp(count, 0, _checkButtonList.Count);
            for (var i = 0; i < _checkButtonList.Count; i++)
            {
                // Buttons past the count are deactivated, not released.
                _checkButtonList[i].RootObject.SetActive(i < _count);
            }
            // Reclamps the index; with a count of 3, an index of 4 becomes 2.
            SetIndex(_currentIndex);
        }

        // チェックするボタン(他は外す)
        public void SetIndex(int index)
        {
            // With a count of 0 the upper bound is 0, so the index is 0 and button 0, if any, is
            // still checked though hidden.
            _currentIndex = Mathf.Clamp(index, 0, Mathf.Max(0, _count - 1));
            for (var i = 0; i < _checkButtonList.Count; i++)
            {
                _checkButtonList[i].SetCheck(i == _currentIndex, false);
            }
        }

        public override void Update(bool update = true)
        {
            base.Update(update);
            if (!_exist)
            {
                return;
            }
            // Buttons update themselves through the manager unless the UI is updated by hand.
            if (FlMonoSingleton<FlInputManager>.Instance.EnableUIManualUpdate)
            {
                foreach (var checkButton in _checkButtonList)
                {
                    checkButton.Update(update);
                }
            }
        }

        public override void Release()
        {
            base.Release();
            ReleaseCheckButtons();
            // Marks the list as absent, so Update stops after the base call.
            _exist = false;
        }

        private void ReleaseCheckButtons()
        {
            foreach (var checkButton in _checkButtonList)
            {
                checkButton.Release();
            }
            _checkButtonList.Clear();
            // The count resets with the list, so a SetIndex before any rebuild clamps to 0.
            _count = 0;
        }
    }
}
