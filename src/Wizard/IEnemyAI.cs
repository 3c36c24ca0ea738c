using System.Collections.Generic;
using Wizard.Battle.View.Vfx;

namespace Wizard
{
	/// <summary>
	/// The computer player of a battle: it plays the enemy side's turns.
	/// </summary>
	public interface IEnemyAI
	{
		/// <summary>Whether actions are queued and not yet sent.</summary>
		bool IsStackAction { get; }
		bool IsConnectNetwork { get; }
		/// <summary>Whether the AI is playing a turn now.</summary>
		bool IsAIExecution { get; }

		bool SetUpBattleState(int classId, AI_LOGIC_LV logicLv, string deckName, string styleName, string emoteName);
		IAIEmoteCtrl EmoteCtrl();
		void InitOnGame(BattlePlayerBase selfBattlePlayer, BattlePlayerBase opponentBattlePlayer);
		void Mulligan(List<BattleCardBase> dstList, BattlePlayerBase selfBattlePlayer, BattlePlayerBase opponentBattlePlayer);
		/// <summary>Called every frame of the AI's turn; starts the turn's play once.</summary>
		void ExecuteEnemyAI(bool useWait);
		void StopEnemyAI();
		VfxBase GetEmote(AIEmoteCmdType cmdType, AISituationInfo situation = null, ClassCharaPrm.EmotionType receivedEmoteType = ClassCharaPrm.EmotionType.NULL, int emoteInput = -1);
		void TurnEnd();
		void Retire();
		void Disconnect();
		void Reconnect();
		void CleanupStackedAction();
		void SelectSkillTarget(AIVirtualCard actCard, AIOperationType operationType, List<int> playPtn);
		float CalcFieldAdvantage();
		float Atk_EvaluateBattleCardOnErase(BattleCardBase card, List<int> playPtn, bool useStyle);
		float Atk_EvaluateBattleCardOnReturn(BattleCardBase card, List<int> playPtn, int restPp, bool useStyle);
	}
}
