/*
 * Animates a fade-in and a pulsing glow on scene objects. Start copies four shared materials and
 * swaps each copy onto every renderer under Root that used the original, leaving the shared assets
 * unchanged. FixedUpdate raises a brightness value from -0.25 toward 1 on the box, floor and main
 * light colors, and moves _Shininess on the plane-light material up and down. OnEnable resets
 * every counter, so re-enabling the component restarts the effect.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class SetBloom : MonoBehaviour {
    public GameObject Root;
    public Material sharedMaterialBox;
    public Material sharedMaterialSphere;
    public Material sharedMaterialFloor;
    public Material sharedMaterialPlaneLight;

    public Animation anim;
    public Light lightMain;

    private Material mtBox;
    private Material mtSphere;
    private Material mtFloor;

    private Material mtPlaneLight;

    private float fBloomIntensity;
    public float fBloomIntensityAdd = 0.02f;
    public bool bFirst = true;

    private float fIntensity = -0.25f;

    private float fBloomIntensityAdd2 = 0.01f;

    void Start()
    {
        mtBox = new Material( sharedMaterialBox );
        mtSphere = new Material( sharedMaterialSphere );
        mtFloor = new Material( sharedMaterialFloor );
        mtPlaneLight = new Material(sharedMaterialPlaneLight);

        Renderer[] renderers = Root.GetComponentsInChildren<Renderer>( true );
        foreach ( Renderer r in renderers ) {
            if(r.sharedMaterial == sharedMaterialBox) {
                r.sharedMaterial = mtBox;
            } else if(r.sharedMaterial == sharedMaterialSphere) {
                r.sharedMaterial = mtSphere;
            } else if (r.sharedMaterial == sharedMaterialFloor) {
                r.sharedMaterial = mtFloor;
            } else if (r.sharedMaterial == sharedMaterialPlaneLight) {
                r.sharedMaterial = mtPlaneLight;
            }
        }
    }

    void Awake()
    {
        OnEnable();
    }

    void FixedUpdate() {
        // Color.Lerp clamps its t, so everything stays black until fIntensity passes 0. At 0.008
        // per step, that delay is about 32 steps.
        mtBox.SetColor("_Color", Color.Lerp(Color.black, Color.white, fIntensity));
        mtBox.SetColor("_ReflectColor", Color.Lerp(Color.black, Color.white, fIntensity));
        mtFloor.SetColor("_Color", Color.Lerp(Color.black, Color.white, fIntensity));
        lightMain.color = Color.Lerp(Color.black, Color.white, fIntensity);
        if(fIntensity < 1f) {
            fIntensity += 0.008f;
        }

        fBloomIntensity += fBloomIntensityAdd;
        mtPlaneLight.SetFloat("_Shininess", fBloomIntensity);
        // On the first peak the glow rises by 0.02 to 1.5 and then falls at 0.05. Later it falls
        // at 0.018 and rises at 0.0075 once below 0.3, so after the first flash it swings slowly
        // between about 0.3 and 1.5.
        if (fBloomIntensity >= 1.5f) {
            if (bFirst) {
                fBloomIntensityAdd = -fBloomIntensityAdd2 * 5;
            }
            else
            {
                fBloomIntensityAdd = -fBloomIntensityAdd2 * 1.8f;
            }
            bFirst = false;
        }
        if (fBloomIntensity <= 0.3f && !bFirst)
        {
            fBloomIntensityAdd = fBloomIntensityAdd2 * 0.75f;
        }
    }

    void OnEnable() {
        fBloomIntensity = 0f;
        fIntensity = -0.25f;
        bFirst = true;
        fBloomIntensityAdd = 0.02f;
        fBloomIntensityAdd2 = 0.01f;
    }
}
