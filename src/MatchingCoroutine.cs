using UnityEngine;

/// <summary>
/// Empty component that only serves as the host for coroutines started by Matching; it needs no
/// members since MonoBehaviour provides the coroutine methods.
/// </summary>
public partial class MatchingCoroutine : MonoBehaviour
{

}
