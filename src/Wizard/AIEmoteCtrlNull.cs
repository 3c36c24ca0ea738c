/*
 * Implements IAIEmoteCtrl without doing anything: setting up does nothing, and every event returns
 * a null command.
 */
namespace Wizard
{
	/// <summary>
	/// The emote control of an AI that sends no emotes.
	/// </summary>
	public class AIEmoteCtrlNull : IAIEmoteCtrl
	{
		public void SetUpEmoteEvent(BattlePlayerBase self, BattlePlayerBase opponent, OperateMgr operateManager)
		{
		}

		public AIEmoteCmd OnOpponentEmotion(ClassCharaPrm.EmotionType emoteType)
		{
			// Every handler returns null, so no event ever yields an emote command.
			return null;
		}

		public AIEmoteCmd OnAllyTurnStart()
		{
			return null;
		}

		public AIEmoteCmd OnAllyTurnEnd()
		{
			return null;
		}

		public AIEmoteCmd OnCardPlay(AISituationInfo situation)
		{
			return null;
		}

		public AIEmoteCmd OnCardDestroy(AISituationInfo situation)
		{
			return null;
		}

		public AIEmoteCmd OnOpponentTurnStart()
		{
			return null;
		}

		public AIEmoteCmd OnAllyEvolution(AISituationInfo situation)
		{
			return null;
		}
	}
}
