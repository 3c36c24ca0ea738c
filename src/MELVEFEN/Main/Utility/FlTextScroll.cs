/*
 * Scrolls a text vertically inside a window marked by two objects. SetRootMotionPath looks up the
 * text and both markers, records where the text starts and sets the scroll limits from the text's
 * height. After each common update the text is moved up from that start by the current scroll
 * position. If any of the three objects is missing, the scroll is marked as not existing.
 */
using UnityEngine;

namespace MELVEFEN.Main.Utility
{
    /// <summary>
    /// Scrolls a text object up and down between a start and an end marker: the scroll range is
    /// the text's height beyond the window between the markers.
    /// </summary>
    public class FlTextScroll : FlScrollBase
    {
        private string    _textPath;
        private string    _startObjectPath;
        private string    _endObjectPath;
        private FlText    _text;
        private Transform _startObject;
        private Transform _endObject;
        private Vector3   _textStartPosition;

        public FlText Text
        {
            get { return _text; }
        }

        public FlTextScroll(FlRoot root, GameObject rootObject, Camera camera, string motionPath = "MOT_", string hitAreaObjectPath = "OBJ_hit", string textPath = "TXT_", string startObjectPath = "OBJ_pos_start", string endObjectPath = "OBJ_pos_end")
            : base(root, rootObject, camera, motionPath, hitAreaObjectPath)
        {
            _title = "TextScroll";
            _logColor = FlLog.ColorTypes.Purple;
            _textPath = textPath;
            _startObjectPath = startObjectPath;
            _endObjectPath = endObjectPath;
            _scrollType = ScrollTypes.Vertical;
            _scrollModeType = ScrollModeTypes.Normal;
            Create();
        }

        public override void SetRootMotionPath(GameObject rootObject, string motionPath)
        {
            base.SetRootMotionPath(rootObject, motionPath);
            // With no text path nothing is looked up and the text stays null, so the per-frame
            // move is skipped.
            if (!_exist || _textPath == null)
            {
                return;
            }

            _text = FlUtility.FindUI<FlText>(_root, _rootObject, _textPath, false);
            _startObject = FlUtility.Find<Transform>(_rootObject, _startObjectPath);
            _endObject = FlUtility.Find<Transform>(_rootObject, _endObjectPath);
            if (_text == null || _startObject == null || _endObject == null)
            {
                SetErrorLog("Cannot find text or markers");
                _exist = false;
                return;
            }
            // The start is read once here, so each frame sets an absolute position from it and the
            // offsets never add up.
            _textStartPosition = _text.GameObject.transform.localPosition;
            UpdateRange();
        }

        // テキストの高さから範囲を決める
        private void UpdateRange()
        {
            _scrollRange = FlUtility.GetAbs(_startObject.position.y - _endObject.position.y);
            var renderer = _text.GameObject.GetComponent<Renderer>();
            var textHeight = renderer != null ? renderer.bounds.size.y : 0f;
            _minScrollPosition = 0f;
            // Example: markers 3 units apart and a text 5 units tall give a maximum of 2; a text
            // of 3 or less, or one with no Renderer, gives 0 and cannot scroll.
            _maxScrollPosition = Mathf.Max(0f, textHeight - _scrollRange);
        }

        protected override void Update_Common_End()
        {
            base.Update_Common_End();
            if (_text == null)
            {
                return;
            }
            // Scrolling up moves the text up from where it started.
            _text.GameObject.transform.localPosition = _textStartPosition + new Vector3(0f, _currentScrollPosition, 0f);
        }

        public override void Release()
        {
            base.Release();
            // Nulling the text makes later common updates leave the object where it is.
            _text = null;
            _exist = false;
        }
    }
}
