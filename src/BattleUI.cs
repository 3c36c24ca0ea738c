/*
 * Prepares the battle screen when it opens. A coroutine waits for global loading, prepares the AI
 * opponent's deck when needed, creates the battle manager and hands it the battle control. It
 * loads battle prefabs on the first opening only, then starts the load wait whose end raises
 * OnEndSetup. onFirstStart runs before this and tears down the previous screen's views and footer.
 * Each step waits for the one before, so the battle manager exists before enemy AI setup and
 * before the control is assigned.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Cute;

/// <summary>
/// バトル画面のメイン制御及び、初期化処理を行う
/// </summary>
public class BattleUI : UIBase
{
	[SerializeField]
	private SBattleLoad m_SBattleLoad;
	[SerializeField]
	private BattleControl m_BattleControl;

	private GameMgr m_GameMgrIns;

	/// <summary>
	/// Cleared on the first pass through WaitForSetUp, so later openings of the same instance skip
	/// InitBattleBase.
	/// </summary>
	private bool isFirstLoad = true;

	/// <summary>
	/// Raised when m_SBattleLoad reports the end of its wait; the forwarding lambda checks for the
	/// case with no subscribers.
	/// </summary>
	public event System.Action OnEndSetup;

	public override void onFirstStart()
	{
		base.onFirstStart();

		//戻るボタン対策
		UIManager.GetInstance().DestroyView(UIManager.ViewScene.MyPage);
		UIManager.GetInstance().DestroyView(UIManager.ViewScene.CommonBackGround);
		UIManager.GetInstance().DisposeFooterMenu();

		UIManager.GetInstance().AssetBundleLeaveRemove(UIManager.ViewScene.Battle);
	}

	protected override void onOpen()
	{
		base.onOpen();

		StartCoroutine(WaitForSetUp());
	}

	private IEnumerator WaitForSetUp()
	{
		// Polls once per frame until global loading is done; nothing below runs before that.
		while(!Global.IS_LOAD_ALLDONE) { yield return null; }

		if(m_GameMgrIns == null) {
			m_GameMgrIns = GameMgr.GetIns();
		}

		//もし、初期化してなかったらAI情報を作成してあげる。
		//デッキAI情報を作成
		if(GameMgr.GetIns().IsAINetwork && BattleManagerBase.GetIns() == null){
			DataMgr dataMgr = GameMgr.GetIns().GetDataMgr();
			bool aiLoad = false;
			int eNum = Wizard.Data.AIBattleStartData.Data.AIid;
			Wizard.RankMatchAISettingData settingData = Wizard.Data.Master.RankMatchAISettingList.GetSettingData(eNum);
			Wizard.Data.Master.LoadAICsv(new Wizard.Master.AICsvLoadingInfo(settingData.DeckId, settingData.StyleId, -1),()=>{
				dataMgr.SetCurrentEnemyDeckDataFromAIDeck(settingData.ClassId, -1, 2, 20, settingData.DeckId, settingData.StyleId, -1, false);
				aiLoad = true;
			});

			// The load callback sets aiLoad; until it runs this loop yields every frame, so setup
			// stays here if the callback never comes.
			while(!aiLoad){ yield return null; }
		}

		//バトルマネージャ作成
		m_GameMgrIns.CreateBattleMgr();

		// The null check skips enemy AI setup when CreateBattleMgr has left no instance.
		if(BattleManagerBase.GetIns() != null)
		{
			BattleManagerBase.GetIns().SetupEnemyAI();
		}

		//バトルコントロールを設定
		GameMgr.GetIns().SetBattleCtrl(m_BattleControl);

		//初回ロード時のみバトルに必要な素材データを読み込む。
		if(isFirstLoad)
		{
			isFirstLoad = false;
			yield return StartCoroutine( InitBattleBase() );
		}
		
		//バトル開始待ちコールバック
		m_SBattleLoad.OnEndWaitCallBack += () => { if(OnEndSetup != null){OnEndSetup();}};
		m_SBattleLoad.WaitCallBack();
	}

	//バトルに必要な素材読み込みを実行
	private IEnumerator InitBattleBase()
	{
		// Each prefab load is awaited before the next starts, so they load one at a time in this
		// order.
		yield return StartCoroutine( m_GameMgrIns.GetPrefabMgr().LoadAync( "Prefab/CardDeco/SkillIcon" ) );
		yield return StartCoroutine( m_GameMgrIns.GetPrefabMgr().LoadAync( "Prefab/CardDeco/Name" ) );
		yield return StartCoroutine( m_GameMgrIns.GetPrefabMgr().LoadAync( "Prefab/CardDeco/SkillDisc" ) );
		yield return StartCoroutine( m_GameMgrIns.GetPrefabMgr().LoadAync( "Prefab/CardDeco/DeathIcon" ) );
		yield return StartCoroutine( m_GameMgrIns.GetPrefabMgr().LoadAync( "Prefab/UI/Arrow" ) );
		yield return StartCoroutine( m_GameMgrIns.GetPrefabMgr().LoadAync( "Prefab/UI/ArrowEvo" ) );
		yield return StartCoroutine( m_GameMgrIns.GetPrefabMgr().LoadAync( "Prefab/UI/ArrowHead" ) );
		yield return StartCoroutine( m_GameMgrIns.GetPrefabMgr().LoadAync( "Prefab/UI/AlertDialogue" ) );
		yield return StartCoroutine( m_GameMgrIns.GetPrefabMgr().LoadAync( "Prefab/UI/BattleStart" ) );
		// Only one result screen prefab is loaded, chosen by battle type: quest, rank battle, any
		// of the four colosseum types, or the general one for every other type.
		if(m_GameMgrIns.GetDataMgr().m_BattleType == DataMgr.BattleType.Quest) {
			yield return StartCoroutine( m_GameMgrIns.GetPrefabMgr().LoadAync( "Prefab/UI/BattleResult/QuestBattleResultUI" ) );
		} else if(m_GameMgrIns.GetDataMgr().m_BattleType == DataMgr.BattleType.RankBattle) {
			yield return StartCoroutine( m_GameMgrIns.GetPrefabMgr().LoadAync( "Prefab/UI/BattleResult/RankMatchBattleResultUI" ) );
		} else if(m_GameMgrIns.GetDataMgr().m_BattleType == DataMgr.BattleType.ColosseumNormal ||
			m_GameMgrIns.GetDataMgr().m_BattleType == DataMgr.BattleType.ColosseumTwoPick ||
			m_GameMgrIns.GetDataMgr().m_BattleType == DataMgr.BattleType.ColosseumWindFall ||
			m_GameMgrIns.GetDataMgr().m_BattleType == DataMgr.BattleType.ColosseumHof){
			yield return StartCoroutine( m_GameMgrIns.GetPrefabMgr().LoadAync( "Prefab/UI/BattleResult/ColosseumBattleResultUI" ) );
		} else {
			yield return StartCoroutine( m_GameMgrIns.GetPrefabMgr().LoadAync( "Prefab/UI/BattleResult/BattleResultUI" ) );
		}
		yield return StartCoroutine( m_GameMgrIns.GetPrefabMgr().LoadAync( "Prefab/UI/StatusPanelP" ) );
		yield return StartCoroutine( m_GameMgrIns.GetPrefabMgr().LoadAync( "Prefab/UI/StatusPanelE" ) );
		yield return StartCoroutine( m_GameMgrIns.GetPrefabMgr().LoadAync( "Prefab/UI/DetailPanel" ) );
		yield return StartCoroutine( m_GameMgrIns.GetPrefabMgr().LoadAync( "Prefab/UI/TurnPanel" ) );
		yield return StartCoroutine( m_GameMgrIns.GetPrefabMgr().LoadAync( "Prefab/Container/BattleSubUI" ) );
		yield return StartCoroutine( m_GameMgrIns.GetPrefabMgr().LoadAync( "Prefab/Menu/BattleMenuBG" ) );
		yield return StartCoroutine( m_GameMgrIns.GetPrefabMgr().LoadAync( "Prefab/UI/MulliganInfo" ) );
		yield return StartCoroutine( m_GameMgrIns.GetPrefabMgr().LoadAync( "Prefab/UI/DrawCardSelectInfo" ) );
		yield return StartCoroutine( m_GameMgrIns.GetPrefabMgr().LoadAync( "Prefab/UI/SideLogP" ) );
		yield return StartCoroutine( m_GameMgrIns.GetPrefabMgr().LoadAync( "Prefab/UI/SideLogE" ) );
		yield return StartCoroutine( m_GameMgrIns.GetPrefabMgr().LoadAync( "Prefab/UI/SideLogESelectSkill" ) );
	}
}
