using UnityEngine;

/// <summary>
/// The prefabs a battle resumed from its record needs, built in code in their plainest working
/// form: the mulligan's screen the rebuild submits the recorded mulligan on (with the submit button
/// a tutorial's mulligan enables).
/// UIPrefabs registers them.
/// </summary>
public static class RecoveryPrefabs
{
	public static void Register()
	{
		PrefabBuilder.Provide("Prefab/UI/MulliganInfo", BuildMulliganInfo);
	}

	/// <summary>The mulligan's screen (MulliganInfoControl) with its submit button.</summary>
	public static GameObject BuildMulliganInfo()
	{
		GameObject root = new GameObject("MulliganInfo");
		root.AddComponent<MulliganInfoControl>().SubmitBtn = PrefabBuilder.Button(root, "SubmitBtn");
		return root;
	}
}
