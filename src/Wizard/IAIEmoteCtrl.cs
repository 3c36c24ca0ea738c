namespace Wizard
{
	/// <summary>
	/// AIのエモートの送信、受信を制御する。
	/// エミュート情報表現の部品の１つを作る。AbstractBattleSimulationAIComponentのリストで保持する
	/// </summary>
	public interface IAIEmoteCtrl
	{
		/// <summary>
		/// 対戦相手のリージョン情報を参照可能にし、相手リージョンの操作にフック
		/// </summary>
		/// <param name="self"></param>
		/// <param name="opponent"></param>
		/// <param name="operateManager"></param>
		void SetUpEmoteEvent(BattlePlayerBase self, BattlePlayerBase opponent, OperateMgr operateManager);
		/// <summary>
		/// 相手リージョンの操作情報を拾う
		/// </summary>
		/// <param name="emoteType"></param>
		/// <returns></returns>
		AIEmoteCmd OnOpponentEmotion(ClassCharaPrm.EmotionType emoteType);
		/// <summary>
		/// The turn hooks take no arguments, so anything they depend on must come from what
		/// SetUpEmoteEvent was given or from state the implementation keeps.
		/// </summary>
		AIEmoteCmd OnAllyTurnStart();
		AIEmoteCmd OnAllyTurnEnd();
		AIEmoteCmd OnCardPlay(AISituationInfo situation);
		AIEmoteCmd OnCardDestroy(AISituationInfo situation);
		AIEmoteCmd OnOpponentTurnStart();
		AIEmoteCmd OnAllyEvolution(AISituationInfo situation);
	}
}
