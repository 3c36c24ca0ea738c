/*
 * Swings this object between two local positions with iTween. A first pair of tweens lasts
 * fTimeStart seconds. On the first completion callback, a slower pair lasting fTimeNext seconds
 * starts with the two positions swapped. bFirst ensures the slower pair starts only once.
 */
using UnityEngine;

public class SetTransformLightTarget : MonoBehaviour {
    public bool bFirst=true;

    public Vector3 vecPosFrom;
    public Vector3 vecPosTo;

    public float fTimeStart = 3.0f;
    public float fTimeNext = 12.0f;

    void Start() {
        iTween.MoveFrom(gameObject, iTween.Hash("position", vecPosFrom, "time", fTimeStart, "easeType", "linear", "loopType", "pingPong", "delay", 0, "islocal", true, "oncomplete", "OnComplete", "oncompletetarget", gameObject));
        iTween.MoveTo(gameObject, iTween.Hash("position", vecPosTo, "time", fTimeStart, "easeType", "linear", "loopType", "pingPong", "delay", 0.1f, "islocal", true, "oncomplete", "OnComplete", "oncompletetarget", gameObject));
    }

    void OnComplete() {
        if (bFirst) {
            iTween.MoveFrom(gameObject, iTween.Hash("position", vecPosTo, "time", fTimeNext, "easeType", "linear", "loopType", "pingPong", "delay", 0, "islocal", true));
            iTween.MoveTo(gameObject, iTween.Hash("position", vecPosFrom, "time", fTimeNext, "easeType", "linear", "loopType", "pingPong", "delay", 0, "islocal", true));
        }
        bFirst = false;
    }
}
