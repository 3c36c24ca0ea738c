using UnityEngine;

/// <summary>
/// Empty MonoBehaviour with no behavior of its own.
/// </summary>
public class DebugServerListBtn : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
