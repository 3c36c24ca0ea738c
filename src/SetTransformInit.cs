/*
 * On Awake, sets this object's local position, rotation (from Euler angles in degrees) and scale
 * from the inspector values. The defaults give the identity transform.
 */
using UnityEngine;

public class SetTransformInit : MonoBehaviour {
    public Vector3 vecPos = new Vector3(0f, 0f, 0f);
    public Vector3 vecRot = new Vector3(0f, 0f, 0f);
    public Vector3 vecScl = new Vector3(1f, 1f, 1f);

    void Awake()
    {
        gameObject.transform.localPosition = vecPos;
        gameObject.transform.localRotation = Quaternion.Euler(vecRot);
        gameObject.transform.localScale = vecScl;
    }
}
