using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// Cards the AI only imagines (tokens, choices, reanimated cards), made once a card id and side
	/// and kept. They are never part of the battle and take indexes above the battle's own.
	/// </summary>
	public class AITokenManager
	{
		private readonly Dictionary<long, BattleCardBase> _tokens = new Dictionary<long, BattleCardBase>();
		private readonly BattleManagerBase _battleMgr;
		private readonly BattlePlayerBase _self;
		private readonly BattlePlayerBase _opponent;
		private int _nextIndex = EnemyAI_Skill.CHOICE_CARD_INDEX_THRESHOLD;

		public AITokenManager(BattleManagerBase battleMgr, BattlePlayerBase self, BattlePlayerBase opponent)
		{
			_battleMgr = battleMgr;
			_self = self;
			_opponent = opponent;
		}

		/// <summary>
		/// The imagined card of the id for the AI's side or the opponent's; null for an unknown id.
		/// </summary>
		public BattleCardBase GetTokenFromId(int cardId, bool isAlly)
		{
			long key = ((long)cardId << 1) | (isAlly ? 1L : 0L);
			BattleCardBase token;
			if (_tokens.TryGetValue(key, out token))
			{
				return token;
			}
			token = CreateToken(cardId, isAlly);
			if (token != null)
			{
				_tokens.Add(key, token);
			}
			return token;
		}

		private BattleCardBase CreateToken(int cardId, bool isAlly)
		{
			CardMaster master = CardMaster.GetInstanceForBattle();
			CardParameter parameter = master == null ? null : master.GetCardParameterFromId(cardId);
			if (parameter == null)
			{
				return null;
			}
			BattlePlayerBase owner = isAlly ? _self : _opponent;
			BattlePlayerBase other = isAlly ? _opponent : _self;
			var buildInfo = new BattleCardBase.BuildInfo(cardId, owner.IsPlayer, null, parameter, owner, other, _nextIndex++,
				_battleMgr.BattleResourceMgr, _battleMgr.BattleCamera, null, true);
			switch (parameter.CharType)
			{
			case CardBasePrm.CharaType.SPELL:
				return new SpellBattleCard(buildInfo);
			case CardBasePrm.CharaType.FIELD:
			case CardBasePrm.CharaType.CHANT_FIELD:
				return new FieldBattleCard(buildInfo);
			default:
				return new UnitBattleCard(buildInfo);
			}
		}
	}
}
