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
	private NetworkUserInfoData m_NetworkUserInfoData = null;

	public bool IsNetworkBattle { get { return m_BattleMgr is NetworkBattleManagerBase; } }
	public bool IsAINetwork { get { return m_BattleMgr is AINetworkBattleManager; } }
	public bool IsWatchBattle { get { return m_BattleMgr is NetworkWatchBattleMgr; } }
	public bool IsReplayBattle { get { return m_BattleMgr is NetworkReplayBattleMgr; } }
	public bool IsAdmin { get { return HasAuthAdmin; } }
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
		m_BattleControl = null;
		isCallingBattleEnd = false;
	}

	public BattleControl GetBattleCtrl() { return m_BattleControl; }
	public void SetBattleCtrl(BattleControl battleControl) { m_BattleControl = battleControl; }

	public NetworkUserInfoData GetNetworkUserInfoData() { return m_NetworkUserInfoData; }
	public void SetNetworkUserInfoData(NetworkUserInfoData data) { m_NetworkUserInfoData = data; }

	public void InitializeSelfInfo()
	{
		m_NetworkUserInfoData = new NetworkUserInfoData();
	}

	public void SettingSelfInfo(Dictionary<string, object> info, bool isRoom)
	{
		m_NetworkUserInfoData.SetSelfInfo(info, isRoom);
	}

	public void SettingOpponentInfo(Dictionary<string, object> info, bool isRoom)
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
