/*
 * Sets this object's UIWidget, added if missing, to the total height of the variable-size items,
 * with a top pivot at the first item's position.
 */
using UnityEngine;

public class WrapVariableContentsScrollBarSize : MonoBehaviour
{
    public UIWrapVariableContentVertical wrapContent;

    // Use this for initialization
    void Start()
    {
        ContentUpdate();
    }

    /// <summary>
    /// リストサイズ、表示位置に合わせて設定する
    /// </summary>
    public void ContentUpdate()
    {
        UIWidget uiWidget = this.gameObject.GetComponent<UIWidget>();
        if (uiWidget == null)
        {
            uiWidget = this.gameObject.AddComponent<UIWidget>();
        }
        int height = 0;
        for (int i = 0; i < wrapContent.ItemParamList.Count; i++)
        {
            // The height is the sum of every item's Size; an empty list gives 0.
            height += wrapContent.ItemParamList[i].Size;
        }
        uiWidget.height = height;
        uiWidget.pivot = UIWidget.Pivot.Top;

        Vector3 pos = Vector3.zero;
        // With no items the object goes to the origin; otherwise only y follows the first item's
        // Position.
        if (wrapContent.ItemParamList.Count > 0)
        {
            float posY = wrapContent.ItemParamList[0].Position;
            pos = new Vector3(pos.x, posY, pos.z);
        }
        this.transform.localPosition = pos;
    }
}
