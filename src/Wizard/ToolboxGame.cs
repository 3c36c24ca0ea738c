/*
 * Holds game-wide static references and creates, registers and destroys network agents. The two
 * Create coroutines load a prefab through the prefab manager on BattleCoroutine and add an
 * instance under the "_Game" object. Zenvalor agents are kept in zenvalorSocketMapping, one per
 * socket type. SetZenvalorNetworkSetting adds or replaces entries there, and the Destroy methods
 * remove entries and destroy their GameObjects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Wizard
{
	public static class ToolboxGame
	{
		public static SetUp SetUp = null;

		public static UIManager UIManager = null;

		public static GameMgr GameManager = null;

		public static bool isLoadFromLocal = false;
		public static bool isLoadLocalSound = false;

		/// <summary>
		/// ToolboxGameクラスの各処理ログを失くしたいとき用のやつ（trueでログ出す）
		/// </summary>
		public static bool bDebugLogMode = true;

		public static RealTimeNetworkAgent RealTimeNetworkAgent{
			get;
			private set;
		}

		private static Transform _gameTransform = null;
		public static Transform GameTransform {
			// Unity's boolean test is false for a destroyed object, so a destroyed "_Game"
			// triggers a new Find. If none is found, null is returned and the search repeats on
			// the next access.
			get {
				// キャッシュから取得（ある場合）
				if (!_gameTransform)
				{
					GameObject game = GameObject.Find( "_Game" );
					if (game)
					{
						// 見つかった場合はこっちからの方が良い
						_gameTransform = game.transform;
					}
				}
				return	_gameTransform;
			}
		}

		private enum SYSTEM_INIT
		{
			SYSTEM_NOT_READY = 0,
			SYSTEM_READY = 1,
		}

		/// <summary>
		/// Leaves RealTimeNetworkAgent and zenvalorSocketMapping alone. The Destroy methods release
		/// those.
		/// </summary>
		public static void Clear() {
			SetUp = null;
			UIManager = null;
			GameManager = null;
		}
		public static void SetRealTimeNetworkBattle(RealTimeNetworkAgent agent){
			RealTimeNetworkAgent = agent;
		}

		public static void DestroyNetworkAgent(){
			if( RealTimeNetworkAgent != null){
				MonoBehaviour.DestroyImmediate(RealTimeNetworkAgent.gameObject);
				RealTimeNetworkAgent = null;
			}
		}

		/// <summary>
		/// マッチング前に行う下地作成
		/// </summary>
		public static IEnumerator	CreateRealTimeNetworkBattleAgent(Matching matching=null){

			// AI network games use a different manager prefab. The same path is used for the load
			// and for the Get below.
			string	loadObjectPath = "TurnBase/_TurnBaseManager";
			if (GameMgr.GetIns().IsAINetwork)
			{
				loadObjectPath = "TurnBase/_AINetworkBaseManager";
			}
			yield return BattleCoroutine.GetInstance().StartCoroutine( GameMgr.GetIns().GetPrefabMgr().LoadAync(loadObjectPath) );
			NGUITools.AddChild( GameObject.Find( "_Game" ), GameMgr.GetIns().GetPrefabMgr().Get( loadObjectPath ) );

			// Waits one frame after the instance is added before using RealTimeNetworkAgent.
			yield return null;

			if(matching != null){
				// RealTimeNetworkAgent must be non-null here. Within this class, only
				// SetRealTimeNetworkBattle assigns it.
				RealTimeNetworkAgent.SettingMatchingClass(matching);
			}
		}

		static public IEnumerator CreateZenvalorRealTimeNetworkAgent(ZenvalorNetworkAgent.ZenvalorSocketType socketType)
		{
			GameObject targetObj = null;
			// Each branch waits for its prefab to finish loading before adding an instance.
			switch (socketType)
			{
				case ZenvalorNetworkAgent.ZenvalorSocketType.OC_SERVER:
					yield return BattleCoroutine.GetInstance().StartCoroutine( GameMgr.GetIns().GetPrefabMgr().LoadAync("TurnBase/_OCServerZenvalorSocketManager") );
					targetObj = NGUITools.AddChild( GameObject.Find("_Game"), GameMgr.GetIns().GetPrefabMgr().Get("TurnBase/_OCServerZenvalorSocketManager") );
					break;
				case ZenvalorNetworkAgent.ZenvalorSocketType.OC_BATTLE_DANMAKU:
					yield return BattleCoroutine.GetInstance().StartCoroutine( GameMgr.GetIns().GetPrefabMgr().LoadAync("TurnBase/_OCBattleDanmakuSocketManager") );
					targetObj = NGUITools.AddChild( GameObject.Find("_Game"), GameMgr.GetIns().GetPrefabMgr().Get("TurnBase/_OCBattleDanmakuSocketManager") );
					break;
				default:	//ZenvalorNetworkAgent.ZenvalorSocketType.TURN_BASE or not matching
					yield return BattleCoroutine.GetInstance().StartCoroutine( GameMgr.GetIns().GetPrefabMgr().LoadAync("TurnBase/_ZenvalorSocketManager") );
					targetObj = NGUITools.AddChild( GameObject.Find("_Game"), GameMgr.GetIns().GetPrefabMgr().Get("TurnBase/_ZenvalorSocketManager") );
					// Only this branch adds ZenvalorNetworkAgent when the prefab lacks it.
					NGUITools.AddMissingComponent<ZenvalorNetworkAgent>( targetObj );
					break;
			}

			if ( targetObj != null )
			{
				// For example, OC_SERVER gives "_ZenvalorSocketManager_OC_SERVER". Every type
				// shares this prefix.
				targetObj.name = string.Format("{0}_{1}", "_ZenvalorSocketManager", socketType.ToString());
			}
			yield return null;
		}

		/// <summary>
		/// zenvalor networkagent の初期化
		/// </summary>
		/// <param name="agent"></param>
		static public void SetZenvalorNetworkSetting(ZenvalorNetworkAgent agent)
		{
			if (!zenvalorSocketMapping.ContainsKey(agent.socketType))
			{
				zenvalorSocketMapping.Add(agent.socketType, agent);
				return;
			}
			
			//既に存在していたら一度破棄.
			var find = zenvalorSocketMapping[agent.socketType];
			zenvalorSocketMapping.Remove(agent.socketType);
			MonoBehaviour.DestroyImmediate(find.gameObject);
			
			zenvalorSocketMapping.Add(agent.socketType, agent);
		}

		/// <summary>
		/// neteae networkagent の破棄
		/// </summary>
		/// <param name="type"></param>
		static public void DestroyZenvalorNetworkAgent(ZenvalorNetworkAgent.ZenvalorSocketType type)
		{
			if (zenvalorSocketMapping.ContainsKey(type))
			{
				var agent = zenvalorSocketMapping[type];

				zenvalorSocketMapping.Remove(type);

				// The entry is removed even when the agent or its GameObject is already gone, so
				// no stale key is left behind.
				if (agent != null && agent.gameObject != null)
				{
					MonoBehaviour.DestroyImmediate(agent.gameObject);
				}
			}
		}


		/// <summary>
		/// zenvalor networkagent の破棄
		/// </summary>
		static public void DestroyAllZenvalorNetworkAgent()
		{
			// The keys are copied first because DestroyZenvalorNetworkAgent removes entries, and
			// changing a Dictionary while enumerating it throws.
			var keys = zenvalorSocketMapping.Keys.ToList();
			
			for( int i=0; i < keys.Count; ++i)
			{
				DestroyZenvalorNetworkAgent( keys[i] );
			}
		}


		/// <summary>
		/// zenvalor networkagent の取得
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		static public T GetNetworkAgent<T>(ZenvalorNetworkAgent.ZenvalorSocketType type) where T : ZenvalorNetworkAgent
		{
			if (zenvalorSocketMapping.ContainsKey(type))
			{
				// The as cast gives null when the stored agent is not a T. Callers therefore get
				// null both for a missing type and for a type mismatch.
				return zenvalorSocketMapping[type] as T;
			}
			
			return default(T);
		}
        
        //zenvalor
        static public Dictionary<ZenvalorNetworkAgent.ZenvalorSocketType, ZenvalorNetworkAgent> zenvalorSocketMapping = new Dictionary<ZenvalorNetworkAgent.ZenvalorSocketType, ZenvalorNetworkAgent>();
        
	}
}
