/*
 * Sizes this object's UIWidget, adding one if missing, to span the whole wrap list, with a top
 * pivot and the object offset upward by half an item. Start and ContentUpdate run the same steps.
 */
using UnityEngine;

public class WrapContentsScrollBarSize : MonoBehaviour {
    public UIWrapContent wrapContent;

    // Use this for initialization
    void Start() {
        UIWidget uiWidget = this.gameObject.GetComponent<UIWidget>();
        if (uiWidget == null) {
            uiWidget = this.gameObject.AddComponent<UIWidget>();
        }
        // With itemSize 100, minIndex -9 and maxIndex 0, the height is 100 × (9 + 1) = 1000 and y
        // becomes 50.
        uiWidget.height = wrapContent.itemSize * (Mathf.Abs(wrapContent.minIndex - wrapContent.maxIndex) + 1);
        uiWidget.pivot = UIWidget.Pivot.Top;
        this.transform.localPosition = new Vector3(0.0f, wrapContent.itemSize / 2.0f, 0.0f);
    }

    public void ContentUpdate() {
        UIWidget uiWidget = this.gameObject.GetComponent<UIWidget>();
        if (uiWidget == null) {
            uiWidget = this.gameObject.AddComponent<UIWidget>();
        }
        uiWidget.height = wrapContent.itemSize * (Mathf.Abs(wrapContent.minIndex - wrapContent.maxIndex) + 1);
        uiWidget.pivot = UIWidget.Pivot.Top;
        this.transform.localPosition = new Vector3(0.0f, wrapContent.itemSize / 2.0f, 0.0f);
    }
}
