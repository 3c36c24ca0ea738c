/*
 * Shifts the offset transform so the combined bounds of its child NGUI widgets are centered at its
 * parent's origin on the chosen axes. Reposition merges each widget's bounds, measured relative to
 * the offset, and then negates the center. GetBounds narrows a label's bounds to its printed text,
 * anchored at its aligned side.
 */
using UnityEngine;

namespace Wizard
{
    public class CenteringUIWidget : MonoBehaviour
    {
        [SerializeField]
        private Transform _offset = null;

        [SerializeField]
        private bool _isCenteringHorizontal = true;

        [SerializeField]
        private bool _isCenteringVertical = false;

        public void Reposition()
        {
            // Nothing to do without an offset or with both axes disabled.
            if (_offset == null || (!_isCenteringHorizontal && !_isCenteringVertical))
                return;

            var widgetArray = _offset.GetComponentsInChildren<UIWidget>();
            if (widgetArray.Length == 0)
                return;

            // Because pos is read back from this reset, an axis that is not centered ends at zero.
            _offset.localPosition = Vector3.zero;

            var bounds = GetBounds(widgetArray[0], _offset);
            for (int i = 1; i < widgetArray.Length; ++i)
                bounds.Encapsulate(GetBounds(widgetArray[i], _offset));

            var pos = _offset.localPosition;

            if (_isCenteringHorizontal)
            {
                // Negating the center moves the content onto the origin. For example, a bounds
                // center x of 40 gives an offset x of -40.
                pos.x = -bounds.center.x;
            }

            if (_isCenteringVertical)
            {
                pos.y = -bounds.center.y;
            }

            _offset.localPosition = pos;
        }

        private static Bounds GetBounds(UIWidget widget, Transform parent)
        {
            if (widget is UILabel)
            {
                var label = widget as UILabel;
                var alignment = label.alignment;
                // Automatic alignment is resolved from the horizontal side of the pivot: left,
                // center or right.
                if(alignment == NGUIText.Alignment.Automatic)
                {
                    switch (label.pivot)
                    {
                        case UIWidget.Pivot.TopLeft: alignment = NGUIText.Alignment.Left; break;
                        case UIWidget.Pivot.BottomLeft: alignment = NGUIText.Alignment.Left; break;
                        case UIWidget.Pivot.Left: alignment = NGUIText.Alignment.Left; break;
                        case UIWidget.Pivot.Bottom: alignment = NGUIText.Alignment.Center; break;
                        case UIWidget.Pivot.Center: alignment = NGUIText.Alignment.Center; break;
                        case UIWidget.Pivot.Top: alignment = NGUIText.Alignment.Center; break;
                        case UIWidget.Pivot.BottomRight: alignment = NGUIText.Alignment.Right; break;
                        case UIWidget.Pivot.Right: alignment = NGUIText.Alignment.Right; break;
                        case UIWidget.Pivot.TopRight: alignment = NGUIText.Alignment.Right; break;
                    }
                }

                // These bounds cover the whole widget rectangle, and the switch below shrinks them
                // to the printed text. For example, a 200-wide rect with 80-wide text aligned Left
                // keeps min.x and sets max.x to min.x + 80.
                var bounds = label.CalculateBounds(parent);
                var labelSize = new Vector3(label.printedSize.x, label.printedSize.y, 0.0f);
                switch(alignment)
                {
                    case NGUIText.Alignment.Left:
                        bounds.max = bounds.min + labelSize;
                        break;
                    case NGUIText.Alignment.Center:
                        bounds.size = labelSize;
                        break;
                    case NGUIText.Alignment.Right:
                        bounds.min = bounds.max - labelSize;
                        break;
                    default: break;
                }

                return bounds;
            }
            
            // Non-label widgets contribute their full widget bounds.
            return widget.CalculateBounds(parent);
        }
    }
}
