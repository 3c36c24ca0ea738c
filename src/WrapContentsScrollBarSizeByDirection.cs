/*
 * Sizes this object's UIWidget to the wrap list length along the scroll view's movement axis, with
 * a top-left pivot. The widget is found or added on first use and then cached.
 */
using UnityEngine;

/// <summary>
/// UIScrollBarへのサイズ合わせ（移動方向(横、縦)が選択できます）
/// </summary>
public class WrapContentsScrollBarSizeByDirection : MonoBehaviour {
    [SerializeField]
    private UIScrollView _scrollView;
    [SerializeField]
    private UIWrapContent _wrapContent;
    private UIWidget _uiWidget;

    private void Start() {
        ContentUpdate();
    }

    /// <summary>
    /// 移動方向に合わせたサイズ合わせを実行。
    /// </summary>
    public void ContentUpdate() {
        if (_uiWidget == null) {
            SetUpUIWidget();
        }

        _uiWidget.pivot = UIWidget.Pivot.TopLeft;
        // With itemSize 80 and indices 0 to 4, size is 400 and the offset is 40.
        var size = _wrapContent.itemSize * (Mathf.Abs(_wrapContent.minIndex - _wrapContent.maxIndex) + 1);
        var positionX = _wrapContent.itemSize / 2.0f;

        // Only Horizontal and Vertical are handled; any other movement changes just the pivot.
        switch (_scrollView.movement) {
            case UIScrollView.Movement.Horizontal:
                _uiWidget.width = size;
                // Horizontal shifts the object left by half an item, and vertical shifts it up.
                this.transform.localPosition = new Vector3(-positionX, 0.0f, 0.0f);
                break;
            case UIScrollView.Movement.Vertical:
                _uiWidget.height = size;
                this.transform.localPosition = new Vector3(0.0f, positionX, 0.0f);
                break;
        }
    }

    private void SetUpUIWidget() {
        _uiWidget = this.gameObject.GetComponent<UIWidget>();

        if (_uiWidget == null) {
            _uiWidget = this.gameObject.AddComponent<UIWidget>();
        }
    }
}
