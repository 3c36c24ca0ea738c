/*
 * Gives this object's renderer, and optionally every renderer beneath it, a render queue equal to
 * a chosen base plus an offset. This happens on Start or whenever SetRenderQ is called.
 */
using UnityEngine;

/// <summary>
/// ViewsのオブジェクトのRenderQueueを設定するクラス.
/// </summary>
public class SetRenderQueue : MonoBehaviour
{
    private enum eRenderQueue
    {
        Background = 1000,
        Geometry = 2000,
        AlphaTest = 2450,
        Transparent = 3000,
        Overlay = 4000
    }

    [SerializeField] private eRenderQueue eRenderQ = eRenderQueue.Geometry;
    [SerializeField] private int iRenderQPlus = 0;
    [SerializeField] private bool bAttachAllChild = false;

    void Start () {
        SetRenderQ((int)eRenderQ, iRenderQPlus, bAttachAllChild);
    }

    /// <summary>
    /// 現在オブジェクトにあるRenderQueueの値をセットする.
    /// </summary>
    /// <param name="iSetRenderQ">i set render q.</param>
    /// <param name="iSetRenderQPlus">i set render Q plus.</param>
    public void SetRenderQ(int iSetRenderQ, int iSetRenderQPlus, bool bSetAttachAllChild)
    {
        // Any int is accepted by the cast; it need not match a named queue.
        eRenderQ = (eRenderQueue)iSetRenderQ;
        iRenderQPlus = iSetRenderQPlus;
        // For example, Transparent (3000) with an offset of 10 gives queue 3010.
        int iRenderQ = (int)eRenderQ + iRenderQPlus;
        bAttachAllChild = bSetAttachAllChild;
        
        Renderer rRenderer = gameObject.GetComponent<Renderer>();

        if (rRenderer != null) {
            // Renderer.material creates a per-renderer instance, so the shared material asset
            // keeps its queue.
            rRenderer.material.renderQueue = iRenderQ;
        }

        if (bAttachAllChild) {
            // GetComponentsInChildren also returns this object's own renderer, so that renderer is
            // set again with the same value.
            Renderer[] rRenderers = gameObject.GetComponentsInChildren<Renderer>();
            foreach (Renderer renderer in rRenderers)
            {
                renderer.material.renderQueue = iRenderQ;
            }
        }
    }
}  // SetRenderQueue class
