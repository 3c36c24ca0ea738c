using UnityEngine;

/// <summary>
/// The object of the _BattleCoroutine prefab: the battle's plain classes (BattleCoroutine,
/// EnemyAICoroutine) run their coroutines on it.
/// </summary>
public class BattleCoroutineHost : MonoBehaviour
{
}
