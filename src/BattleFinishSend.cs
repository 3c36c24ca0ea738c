/*
 * Fills a finish-battle task with results read from the battle manager, then sends it through the
 * network manager as a coroutine on the battle coroutine host. SendMatchingFinish keeps the task
 * and callback in fields, writes the parameters, then starts the connection. The stored callback
 * is passed to Connect as its success handler.
 */
using Cute;
using Wizard;
using System;

public class BattleFinishSendBase
{
	private FinishTaskBase _finishTaskBase;
	private Action<NetworkTask.ResultCode> _onSuccess;
	private NetworkManager _networkManager;
	private BattleManagerBase _battleMgr;

    public BattleFinishSendBase(BattleManagerBase mgr)
    {
		_networkManager = Toolbox.NetworkManager;

		_battleMgr = mgr;
    }

	public void SendMatchingFinish(FinishTaskBase finishTaskBase, Action<NetworkTask.ResultCode> callbackOnSuccess)
	{
		_finishTaskBase = finishTaskBase;
		// The parameters are written before Connect starts, so the request carries the evolution
		// counts, turn and outcome flags read at this point.
		SettingFinishBattleParameter(finishTaskBase);
		_onSuccess = callbackOnSuccess;
		StartMatchingFinish();
	}

	private void StartMatchingFinish()
	{
		Wizard.LocalLog.AccumulateLastTraceLog("StartMatchingFinish");
		
		BattleCoroutine.GetInstance().StartCoroutine(_networkManager.Connect(_finishTaskBase, _onSuccess, null, null, true, false, false, true));
	}

	private void SettingFinishBattleParameter(FinishTaskBase data)
	{
		//進化数の設定
		int evolveCount = _battleMgr.BattlePlayer._cumulativeEvolutionCount;
		int evolveEnemyCount = _battleMgr.BattleEnemy._cumulativeEvolutionCount;
		// The value is 1 when the player's class is not dead and 0 when it is (or its deck ran out), despite the name.
		int isPlayerDead = _battleMgr.BattlePlayer.Class.IsDead || _battleMgr.BattlePlayer.IsShortageDeckLose ? 0 : 1;
		// isRetire is 1 when the player retired and 0 otherwise.
		int isRetire = _battleMgr.IsPlayerRetire ? 1 : 0;

		//データ管理クラス取得
		DataMgr dataMgr = GameMgr.GetIns().GetDataMgr();
		data.SettingFinishBattleParameter(dataMgr.GetPlayerClassId(), _battleMgr.BattlePlayer.Turn, evolveCount, evolveEnemyCount, isPlayerDead, isRetire);
	}
}
