using UnityEngine;

/// <summary>
/// The prefabs a battle resumed from its record needs, built in code in their plainest working
/// form: the mulligan's screen the rebuild submits the recorded mulligan on.
/// UIPrefabs registers them.
/// </summary>
public static class RecoveryPrefabs
{
	public static void Register()
	{
		PrefabBuilder.Provide("Prefab/UI/MulliganInfo", () => new GameObject("MulliganInfo").AddComponent<MulliganInfoControl>().gameObject);
	}
}
