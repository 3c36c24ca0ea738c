using UnityEngine;

/// <summary>
/// The prefabs of the realtime connection a network battle loads before it connects
/// (ToolboxGame.CreateRealTimeNetworkBattleAgent): the agent of a battle against a player, and of
/// one against the server's computer player. UIPrefabs registers them.
/// </summary>
public static class NetworkBattlePrefabs
{
	public const string TURN_BASE_MANAGER_PATH = "TurnBase/_TurnBaseManager";
	public const string AI_NETWORK_BASE_MANAGER_PATH = "TurnBase/_AINetworkBaseManager";

	public static void Register()
	{
		PrefabBuilder.Provide(TURN_BASE_MANAGER_PATH, () => Build<RealTimeNetworkBattleAgent>("_TurnBaseManager"));
		PrefabBuilder.Provide(AI_NETWORK_BASE_MANAGER_PATH, () => Build<RealTimeAINetworkBattleAgent>("_AINetworkBaseManager"));
	}

	private static GameObject Build<T>(string name) where T : RealTimeNetworkAgent
	{
		GameObject root = new GameObject(name);
		root.AddComponent<T>();
		return root;
	}
}
