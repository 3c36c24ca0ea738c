/*
 * A UI view that tells the UI manager its scene is ready when opened; on asset bundle end it
 * starts a coroutine that only waits for the global load-done flag.
 */
using System.Collections;
using UnityEngine;

public class SubStoryUI : UIBase
{
    [SerializeField]
    private UIButton returnButton;
    [SerializeField]
    private UIButton MenuButton;

    public override void onFirstStart()
    {
        base.onFirstStart();
    }

    protected override void onOpen()
    {
        UIManager.GetInstance().OnReadyViewScene();
        base.onOpen();
    }
    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    public override void assetBundleEnd()
    {
        StartCoroutine(WaitForSetup());
        base.assetBundleEnd();
    }

    private IEnumerator WaitForSetup()
    {
        while (!Global.IS_LOAD_ALLDONE)
        {
            yield return null;
        }
    }
}
