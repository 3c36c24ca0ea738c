/*
 * On Awake, creates a screen-sized render texture with no depth buffer. It gives this texture to
 * the parent BloomOptimized as its source and to this camera as its target.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class SetBloomCameraSettings : MonoBehaviour
{
    void Awake()
    {
        RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 0, RenderTextureFormat.ARGB32);
        rt.Create();
        GetComponentInParent<BloomOptimized>().sourceRT = rt;
        gameObject.GetComponent<Camera>().targetTexture = rt;
    }
    void OnEnable()
    {
    }
}
