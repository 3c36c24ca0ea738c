/*
 * Once the sibling UIStretch has a UI camera, this scales its relativeSize by the camera's
 * orthographic size, enables it, and disables itself.
 */
using UnityEngine;

public class UIStretchResize : MonoBehaviour {
    void Update() {
        var target = GetComponent<UIStretch>();
        if (target && target.uiCamera) {
            target.relativeSize = target.relativeSize * target.uiCamera.orthographicSize;
            target.enabled = true;
            this.enabled = false;
        }
    }
}
