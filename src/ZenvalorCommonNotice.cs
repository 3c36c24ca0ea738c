/*
 * A notice with setters for text, layer and panel depth; DoneNotice runs OnFinishNotice and then
 * destroys the notice.
 */
using UnityEngine;
using System;
using Zenvalor;

public class ZenvalorCommonNotice : MonoBehaviour
{
    [SerializeField]
    private UIPanel panel;
    [SerializeField]
    private UILabel lblNotice;

    public Action OnFinishNotice;

	public void SetNoticeText(string text)
	{
		this.lblNotice.text = text;
	}
    public void SetLayer(int layer)
    {
        gameObject.SetLayer(layer, true);
    }

    public void SetDepth(int depth)
    {
        this.panel.depth = depth;
    }

    public void AutoAdjust(GameObject go)
    {
        // One above the deepest panel depth found for go, so the notice draws over it.
        int depth = UIManager.GetMaxPanelDepth(go) + 1;
        this.SetDepth(depth);
    }

    public void DoneNotice()
    {
        if (OnFinishNotice != null)
            OnFinishNotice();
        Destroy(this.gameObject);
    }
}
