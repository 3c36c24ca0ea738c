using UnityEngine;
using Wizard;

/// <summary>
/// MonoBehaviour with no members; it only gives coroutines a component to run on.
/// </summary>
public partial class MatchingCoroutine :MonoBehaviour
{

}
