/*
 * Once the shader level manager reports the scene started, moves this object back and forth
 * between two local positions with iTween. Start finds the manager on the _ShaderLevelMgr object
 * and clears its start flag. iCount tracks the phase: 0 means waiting, 1 means running a
 * 2.3-second swing, and 2 means the first completion has switched to a 10-second swing in reverse
 * order.
 */
using UnityEngine;

public class SetTransformLight : MonoBehaviour {
    public Vector3 vecPosFrom;
    public Vector3 vecPosTo;

    public int iCount;

    private ShaderLevelMgr sShaderLevelManager;

    void Start() {
        sShaderLevelManager = GameObject.Find("_ShaderLevelMgr").GetComponent<ShaderLevelMgr>();
        sShaderLevelManager.StartScene(false);
    }

    void Update()
    {
        if (iCount == 0 && sShaderLevelManager.bStartScene)
        {
            iTween.MoveFrom(gameObject, iTween.Hash("position", vecPosFrom, "time", 2.3f, "easeType", "linear", "loopType", "pingPong", "delay", 0, "islocal", true, "oncomplete", "OnComplete", "oncompletetarget", gameObject));
            iTween.MoveTo(gameObject, iTween.Hash("position", vecPosTo, "time", 2.3f, "easeType", "linear", "loopType", "pingPong", "delay", 0.1f, "islocal", true, "oncomplete", "OnComplete", "oncompletetarget", gameObject));
            iCount = 1;
        }
    }

    void OnComplete() {
        // Only the first completion starts the slower tweens. Any later call just leaves iCount at
        // 2.
        if (iCount == 1)
        {
            iTween.MoveFrom(gameObject, iTween.Hash("position", vecPosTo, "time", 10f, "easeType", "linear", "loopType", "pingPong", "delay", 0, "islocal", true));
            iTween.MoveTo(gameObject, iTween.Hash("position", vecPosFrom, "time", 10f, "easeType", "linear", "loopType", "pingPong", "delay", 0, "islocal", true));
        }
        iCount = 2;
    }
}
