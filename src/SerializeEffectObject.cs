/*
 * Component that holds serialized arrays of Animation and SkinnedMeshRenderer references, each
 * with a string array.
 */
using UnityEngine;

public class SerializeEffectObject : MonoBehaviour
{
    [SerializeField]
    public Animation[] SerializeAnims;

    [SerializeField]
    public string[] SerializeAnimStr;

    [SerializeField]
    public SkinnedMeshRenderer[] SerializeRenderer;

    [SerializeField]
    public string[] SerializeRendererStr;
}
