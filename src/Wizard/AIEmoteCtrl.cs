using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// Sends the emotes an AI emote file lists for each event, each as often as its rate says.
	/// </summary>
	public class AIEmoteCtrl : IAIEmoteCtrl
	{
		private readonly List<AIEmoteDataAsset> _emotes;
		private readonly System.Random _random;

		public AIEmoteCtrl(List<AIEmoteDataAsset> emotes, int seed)
		{
			_emotes = emotes ?? new List<AIEmoteDataAsset>();
			_random = new System.Random(seed);
		}

		public void SetUpEmoteEvent(BattlePlayerBase self, BattlePlayerBase opponent, OperateMgr operateManager)
		{
		}

		/// <summary>
		/// The emote for the event, if one is listed and its rate comes up.
		/// </summary>
		public AIEmoteCmd Get(AIEmoteCmdType type)
		{
			for (int i = 0; i < _emotes.Count; i++)
			{
				AIEmoteDataAsset emote = _emotes[i];
				if (emote.IsValid && emote.CommandType == type && _random.Next(100) < emote.Rate)
				{
					return new AIEmoteCmd(emote.EmotionType);
				}
			}
			return null;
		}

		public AIEmoteCmd OnOpponentEmotion(ClassCharaPrm.EmotionType emoteType)
		{
			return Get(AIEmoteCmdType.ON_RECEIVE);
		}

		public AIEmoteCmd OnAllyTurnStart()
		{
			return Get(AIEmoteCmdType.ON_ALLY_TURN_START);
		}

		public AIEmoteCmd OnAllyTurnEnd()
		{
			return Get(AIEmoteCmdType.ON_ALLY_TURN_END);
		}

		public AIEmoteCmd OnCardPlay(AISituationInfo situation)
		{
			return Get(AIEmoteCmdType.ON_CARD_PLAY_ALLY);
		}

		public AIEmoteCmd OnCardDestroy(AISituationInfo situation)
		{
			return Get(AIEmoteCmdType.ON_CARD_DESTROY);
		}

		public AIEmoteCmd OnOpponentTurnStart()
		{
			return Get(AIEmoteCmdType.ON_OPPONENT_TURN_START);
		}

		public AIEmoteCmd OnAllyEvolution(AISituationInfo situation)
		{
			return Get(AIEmoteCmdType.ON_ALLY_EVOLUTION);
		}
	}
}
