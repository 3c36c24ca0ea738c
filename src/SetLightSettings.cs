/*
 * On Start, sets the attached Light's intensity from the standalone entry of the two serialized
 * settings.
 */
using UnityEngine;

public class SetLightSettings : MonoBehaviour {
    [System.Serializable]
    public struct SSetLightSettings
    {
        public float fIntensity;
    }

    public SSetLightSettings sSetLightSettings_Standalone;
    public SSetLightSettings sSetLightSettings_Mobile;

    void Start () {
        GetComponent<Light>().intensity = sSetLightSettings_Standalone.fIntensity;
    }
}
