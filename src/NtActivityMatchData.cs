using UnityEngine;

/// <summary>
/// Marks a banner of the activity match's banner list; the list looks it up on each banner it
/// makes.
/// </summary>
public class NtActivityMatchData : MonoBehaviour
{
}
