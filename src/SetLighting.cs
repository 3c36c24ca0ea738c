/*
 * While enabled, applies a flat ambient light using this component's color and intensity. On
 * Awake, disable or destroy, it restores a fixed default gray at intensity 1.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class SetLighting : MonoBehaviour {
    /// <summary>
    /// Each channel is 51/256, about 0.2.
    /// </summary>
    private static readonly Color kAmbientColor = new Color(51.0f / 256.0f, 51.0f / 256.0f, 51.0f / 256.0f);   // トワイライトシティの環境光．
    private const float kIntensity = 1.0f;

    public Color lightingAmbientColor = kAmbientColor;
    public float lightingIntgensity = kIntensity;

    void Awake()
    {
        ambientOnOff(false);
    }

    void OnEnable()
    {
        ambientOnOff(true);
    }

    void OnDestroy()
    {
        ambientOnOff(false);
    }

    void OnDisable()
    {
        ambientOnOff(false);
    }

    private void ambientOnOff(bool on) {
        if (on) {
            RenderSettings.ambientMode = AmbientMode.Flat;
            RenderSettings.ambientLight = lightingAmbientColor;
            RenderSettings.ambientIntensity = lightingIntgensity;
        } else {
            RenderSettings.ambientMode = AmbientMode.Flat;
            RenderSettings.ambientLight = kAmbientColor;
            RenderSettings.ambientIntensity = 1.0f;
        }
    }
}
