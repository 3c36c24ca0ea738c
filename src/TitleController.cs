/*
 * On start it closes the screen with a fade, switches to the Title view scene with a simple
 * change, and destroys its own object. The coroutine has no wait, so all of this happens in its
 * first step.
 */
using System.Collections;
using UnityEngine;

public class TitleController : MonoBehaviour {
    private void Start() {
        StartCoroutine(WaitForDownLoad());
    }

    private IEnumerator WaitForDownLoad() {
        UIManager.GetInstance().CreatFadeClose(null);
        UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
        param.IsSimpleChange = true;
        UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Title, param, null);
        Destroy(gameObject);
        yield break;
    }
}
