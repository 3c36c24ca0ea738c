using System.Collections.Generic;
using Wizard;
using Wizard.Battle;

/// <summary>
/// The battle side of the game manager: the battle in progress and what the two players sent.
/// </summary>
public partial class GameMgr
{
	private BattleManagerBase m_BattleMgr = null;
	private BattleControl m_BattleControl = null;
	private NetworkUserInfoData m_NetworkUserInfoData = new NetworkUserInfoData();

	// Set by the matching and watch steps before the battle manager is made; until then (and
	// after the battle) the kind of the battle manager says.
	private bool? m_IsNetworkBattle;
	private bool? m_IsAINetwork;
	private bool? m_IsWatchBattle;
	private bool? m_IsReplayBattle;
	private bool? m_IsAdmin;

	public bool IsNetworkBattle { get { return m_IsNetworkBattle ?? m_BattleMgr is NetworkBattleManagerBase; } set { m_IsNetworkBattle = value; } }
	public bool IsAINetwork { get { return m_IsAINetwork ?? m_BattleMgr is AINetworkBattleManager; } set { m_IsAINetwork = value; } }
	public bool IsWatchBattle { get { return m_IsWatchBattle ?? m_BattleMgr is NetworkWatchBattleMgr; } set { m_IsWatchBattle = value; } }
	public bool IsReplayBattle { get { return m_IsReplayBattle ?? m_BattleMgr is NetworkReplayBattleMgr; } set { m_IsReplayBattle = value; } }
	public bool IsAdmin { get { return m_IsAdmin ?? HasAuthAdmin; } set { m_IsAdmin = value; } }
	public bool IsAdminWatch { get { return HasAuthAdmin && IsWatchBattle; } }

	public void SetBattleMgr(BattleManagerBase battleMgr)
	{
		m_BattleMgr = battleMgr;
	}

	/// <summary>
	/// The battle manager for the battle type the data manager holds, unless one was set.
	/// </summary>
	public void CreateBattleMgr()
	{
		if (m_BattleMgr == null)
		{
			m_BattleMgr = BattleManagerBase.Create(m_DataMgr.m_BattleType);
		}
	}

	public void DestroyBattleManagements()
	{
		m_BattleMgr = null;
		m_IsNetworkBattle = null;
		m_IsAINetwork = null;
		m_IsWatchBattle = null;
		m_IsReplayBattle = null;
		m_IsAdmin = null;
		m_BattleControl = null;
		isCallingBattleEnd = false;
		// a puzzle quest ends with its battle: the next quest battle is a plain one unless one is chosen again
		m_DataMgr.PuzzleQuestId = 0;
	}

	public BattleControl GetBattleCtrl() { return m_BattleControl; }
	public void SetBattleCtrl(BattleControl battleControl) { m_BattleControl = battleControl; }

	public NetworkUserInfoData GetNetworkUserInfoData() { return m_NetworkUserInfoData; }
	public void SetNetworkUserInfoData(NetworkUserInfoData data) { m_NetworkUserInfoData = data; }

	public void InitializeSelfInfo()
	{
		m_NetworkUserInfoData = new NetworkUserInfoData();
	}

	public void SettingSelfInfo(Dictionary<string, object> info, bool isRoom = false)
	{
		m_NetworkUserInfoData.SetSelfInfo(info, isRoom);
	}

	public void SettingOpponentInfo(Dictionary<string, object> info, bool isRoom = false)
	{
		m_NetworkUserInfoData.SetOpponentInfo(info, isRoom);
	}

	public void SettingBattleStartSelfInfo(Dictionary<string, object> info)
	{
		m_NetworkUserInfoData.SelfBattleStartInfo = info;
	}

	public void SettingBattleStartOpponentInfo(Dictionary<string, object> info)
	{
		m_NetworkUserInfoData.OppoBattleStartInfo = info;
	}

	public void SettingSelfDeck(List<object> deck)
	{
		m_NetworkUserInfoData.SetSelfDeck(deck);
	}
}
