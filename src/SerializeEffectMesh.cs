/*
 * Component that holds a serialized array of Mesh references.
 */
using UnityEngine;

public class SerializeEffectMesh : MonoBehaviour
{
    [SerializeField]
    public Mesh[] SerializeMeshs;
}
