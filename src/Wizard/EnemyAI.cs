using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Wizard.Battle.View.Vfx;

namespace Wizard
{
	/// <summary>
	/// The computer player: on its turn it builds a virtual field from the battle, weighs the lines
	/// of play open to it and sends the best line's first action through the battle's operations,
	/// until it sees nothing worth doing and ends the turn.
	/// </summary>
	public partial class EnemyAI : IEnemyAI
	{
		/// <summary>An empty play pattern, for weighing what holds whatever is played. Never change it.</summary>
		public static readonly List<int> EmptyPlayPtn = new List<int>();

		/// <summary>How much of what a card gives when it leaves play counts while it is still there.</summary>
		public const float BREAKBONUS_RATE_IN_HAND = 0.5f;

		/// <summary>Seconds without a decision after which the AI thinks less deeply.</summary>
		private const int WEAK_LOGIC_SECONDS = 7;

		protected BattleManagerBase battleMgr;

		public BattlePlayerBase SELF { get; private set; }
		public BattlePlayerBase OPPONENT { get; private set; }

		public AIVirtualField CurrentVirtualField { get; private set; }
		public AIParamQuery ParamQuery { get; private set; }
		public AIStyleQuery StyleQuery { get; private set; }
		public AIAttachedTagCollection AttachedTagCollection { get; private set; }
		public AIRemovedTagCollection RemovedTagCollection { get; private set; }
		public AITokenManager tokenManager { get; private set; }
		public EnemyAI_Skill EnemyAISkill { get; private set; }
		public AI_LOGIC_LV LogicLevel { get; private set; }
		/// <summary>The actions a lethal search found.</summary>
		public List<AIPlayOutAction> Cr_playoutActionSequence { get; set; }

		public int TurnCount
		{
			get { return SELF != null ? SELF.Turn : 0; }
		}

		protected IAIEmoteCtrl _emoteCtrl = new AIEmoteCtrlNull();
		private readonly Dictionary<int, int> _emotePlayCount = new Dictionary<int, int>();

		#region turn state

		protected bool _isStackAction;
		protected bool _isConnectNetwork = true;
		protected bool _isSetCardReady = true;
		protected float _elapsedThinkingTime;
		protected float _currentThinkingIntervalTime;
		protected bool _isRunTurnEndLimitTimer;
		protected float _turnStartVfxFinishTime;
		protected float _elapsedTurnTimeAfterTurnStartVfx;
		protected bool _enabledThinkingCounter;
		protected int _timeOverLogicSec;
		protected Coroutine weakLogicCoroutine;
		protected List<int> bestPlayPtn = EmptyPlayPtn;
		protected bool isUsedEvo;

		private IEnumerator _turnCoroutine;
		private int _lastStartedTurn = -1;
		private bool _isTurnRunning;

		/// <summary>Actions decided but not yet sent to the battle.</summary>
		protected Queue<Action> AIOperationQueue { get; private set; }

		public bool IsRankMatchAI { get; protected set; }
		/// <summary>Set to stop deciding further actions this turn.</summary>
		public bool IsStopThinkingLogic { get; set; }
		/// <summary>Whether the AI thinks less deeply because a decision took too long.</summary>
		protected bool IsRunWeakLogic { get; private set; }
		/// <summary>Set while a card whose play is held back waits for its moment.</summary>
		public bool IsLockPlaySkip { get; set; }

		protected bool IsThinkingInterval
		{
			get { return _currentThinkingIntervalTime > 0f; }
		}

		protected bool IsBattleEnd
		{
			get { return battleMgr == null || battleMgr.IsBattleEnd; }
		}

		public virtual bool IsStackAction
		{
			get { return _isStackAction; }
		}

		public virtual bool IsConnectNetwork
		{
			get { return _isConnectNetwork; }
		}

		public bool IsAIExecution
		{
			get { return _isTurnRunning; }
		}

		#endregion

		public EnemyAI()
		{
			AIOperationQueue = new Queue<Action>();
			AttachedTagCollection = new AIAttachedTagCollection();
			RemovedTagCollection = new AIRemovedTagCollection();
			StyleQuery = new AIStyleQuery();
			LogicLevel = AI_LOGIC_LV.STRONG;
		}

		#region setup

		/// <summary>
		/// Takes the deck, style and emotes from the loaded AI data; false when the deck is unknown
		/// (the AI then plays without card data).
		/// </summary>
		public bool SetUpBattleState(int classId, AI_LOGIC_LV logicLv, string deckName, string styleName, string emoteName)
		{
			LogicLevel = logicLv;
			AIDataLibrary library = GetLibrary();
			AIDeckData deck = library != null ? library.SearchDeckData(deckName) : null;
			ParamQuery = new AIParamQuery(library, deck);
			var policies = new List<AIPolicyData>();
			if (library != null)
			{
				List<AIPolicyData> common = library.SearchStyle(string.Empty);
				if (common != null)
				{
					policies.AddRange(common);
				}
				List<AIPolicyData> style = library.SearchStyle(styleName);
				if (style != null)
				{
					policies.AddRange(style);
				}
			}
			StyleQuery = new AIStyleQuery(policies);
			List<AIEmoteDataAsset> emotes = null;
			if (emoteName != null && Data.Master != null && Data.Master.AIEmoteDic != null)
			{
				Data.Master.AIEmoteDic.TryGetValue(emoteName, out emotes);
			}
			_emoteCtrl = emotes != null ? (IAIEmoteCtrl)new AIEmoteCtrl(emotes, classId) : new AIEmoteCtrlNull();
			return deck != null;
		}

		private static AIDataLibrary GetLibrary()
		{
			GameMgr gameMgr = GameMgr.GetIns();
			DataMgr dataMgr = gameMgr != null ? gameMgr.GetDataMgr() : null;
			return dataMgr != null ? dataMgr.m_AIDataLibrary : null;
		}

		/// <summary>
		/// Takes the deck, style, emotes and logic level the data manager holds for the enemy.
		/// </summary>
		public void LoadBufferedBattleState()
		{
			GameMgr gameMgr = GameMgr.GetIns();
			DataMgr dataMgr = gameMgr != null ? gameMgr.GetDataMgr() : null;
			if (dataMgr == null)
			{
				SetUpBattleState(0, AI_LOGIC_LV.STRONG, null, null, null);
				return;
			}
			string deckName = GetFileName(dataMgr.m_EnemyAIDeckId, id => Data.Master.AIDeckFileNameList.GetFileName(id));
			string styleName = GetFileName(dataMgr.m_EnemyAIStyleId, id => Data.Master.AIStyleFileNameList.GetFileName(id));
			string emoteName = GetFileName(dataMgr.m_EnemyAIEmoteId, id => Data.Master.AIEmoteFileNameList.GetFileName(id));
			AI_LOGIC_LV logicLv = Enum.IsDefined(typeof(AI_LOGIC_LV), dataMgr.m_EnemyAILogicLevel) ? (AI_LOGIC_LV)dataMgr.m_EnemyAILogicLevel : AI_LOGIC_LV.STRONG;
			SetUpBattleState(dataMgr.GetEnemyClassId(), logicLv, deckName, styleName, emoteName);
		}

		/// <summary>
		/// "ai/" and the file name the list gives the id; null for no id or an id the list lacks.
		/// </summary>
		private static string GetFileName(int id, Func<int, string> fileName)
		{
			if (id < 0 || Data.Master == null)
			{
				return null;
			}
			try
			{
				string name = fileName(id);
				return string.IsNullOrEmpty(name) ? null : "ai/" + name;
			}
			catch (KeyNotFoundException)
			{
				return null;
			}
			catch (NullReferenceException)
			{
				return null;
			}
		}

		public void InitOnGame(BattlePlayerBase selfBattlePlayer, BattlePlayerBase opponentBattlePlayer)
		{
			battleMgr = selfBattlePlayer.BattleMgr;
			SELF = selfBattlePlayer;
			OPPONENT = opponentBattlePlayer;
			if (ParamQuery == null)
			{
				ParamQuery = new AIParamQuery(GetLibrary(), null);
			}
			tokenManager = new AITokenManager(battleMgr, selfBattlePlayer, opponentBattlePlayer);
			EnemyAISkill = new EnemyAI_Skill(this);
			_emoteCtrl.SetUpEmoteEvent(selfBattlePlayer, opponentBattlePlayer, battleMgr.OperateMgr);
			UpdateAICurrentVirtualField();
		}

		public IAIEmoteCtrl EmoteCtrl()
		{
			return _emoteCtrl;
		}

		#endregion

		#region the battle as the AI sees it

		/// <summary>
		/// Whether the battle card is on the AI's side.
		/// </summary>
		public bool IsAllyCard(BattleCardBase card)
		{
			if (card == null)
			{
				return false;
			}
			return SELF != null ? card.IsPlayer == SELF.IsPlayer : !card.IsPlayer;
		}

		/// <summary>
		/// The AI's side and the other, for the skills.
		/// </summary>
		public BattlePlayerPair GetBattlePlayerPair()
		{
			return new BattlePlayerPair(SELF, OPPONENT);
		}

		/// <summary>
		/// Builds the virtual field again from the battle as it is now.
		/// </summary>
		public void UpdateAICurrentVirtualField()
		{
			if (SELF == null || OPPONENT == null || SELF.Class == null || OPPONENT.Class == null)
			{
				return;
			}
			AIVirtualFieldBuildParameterCollction buildParameter = AIVirtualFieldInitializeUtility.GenerateBuildParameter(CurrentVirtualField, AttachedTagCollection, RemovedTagCollection);
			CurrentVirtualField = AIVirtualField.Create(this, ParamQuery, SELF, OPPONENT, buildParameter);
			CurrentVirtualField.IsAllyTurn = SELF.IsSelfTurn;
		}

		/// <summary>
		/// The card id without its variant digits: the id of the card's basic form.
		/// </summary>
		public static int GetBaseId(int cardId)
		{
			CardMaster master = CardMaster.GetInstanceForBattle();
			CardParameter parameter = master == null ? null : master.GetCardParameterFromId(cardId);
			return parameter != null ? parameter.BaseCardId : cardId;
		}

		/// <summary>
		/// Whether a is larger than b by more than rounding.
		/// </summary>
		public static bool IsLargerThan(float a, float b)
		{
			return a - b > 0.0001f;
		}

		public int GetEmotePlayCount(int emotionType)
		{
			int count;
			return _emotePlayCount.TryGetValue(emotionType, out count) ? count : 0;
		}

		#endregion

		#region turn

		/// <summary>
		/// Called every frame of the AI's turn: starts the turn's play once.
		/// </summary>
		public void ExecuteEnemyAI(bool useWait)
		{
			if (IsBattleEnd || SELF == null || !SELF.IsSelfTurn || _isTurnRunning || _lastStartedTurn == SELF.Turn)
			{
				return;
			}
			_lastStartedTurn = SELF.Turn;
			_turnCoroutine = PlayTurn();
			EnemyAICoroutine.GetInstance().StartCoroutine(_turnCoroutine);
		}

		public void StopEnemyAI()
		{
			if (_turnCoroutine != null)
			{
				EnemyAICoroutine.GetInstance().StopCoroutine(_turnCoroutine);
				_turnCoroutine = null;
			}
			_isTurnRunning = false;
		}

		/// <summary>
		/// The AI's turn: while the battle lasts and it is the AI's turn, wait for the battle's
		/// effects, decide the next action and send it; then end the turn.
		/// </summary>
		public IEnumerator PlayTurn()
		{
			_isTurnRunning = true;
			IsStopThinkingLogic = false;
			IsRunWeakLogic = false;
			isUsedEvo = false;
			StartWeakLogicTimer();
			RegisterEmote(_emoteCtrl.OnAllyTurnStart());
			int guard = 0;
			string lastStateKey = null;
			while (!IsBattleEnd && SELF.IsSelfTurn && !IsStopThinkingLogic && guard++ < 200)
			{
				while (!IsBattleEnd && (!battleMgr.VfxMgr.IsEnd || IsThinkingInterval || !_isSetCardReady))
				{
					yield return null;
				}
				if (IsBattleEnd || IsStopThinkingLogic)
				{
					break;
				}
				// An action the battle did not take changes nothing: deciding again would pick it again.
				string stateKey = GetBattleStateKey();
				if (stateKey == lastStateKey)
				{
					break;
				}
				lastStateKey = stateKey;
				_enabledThinkingCounter = true;
				UpdateAICurrentVirtualField();
				AISituationInfo action = ThinkNextAction();
				_enabledThinkingCounter = false;
				_elapsedThinkingTime = 0f;
				if (action == null)
				{
					break;
				}
				PerformAction(action);
				ExecuteActionOperationQueue();
				yield return null;
			}
			ExecuteActionOperationQueue();
			while (!IsBattleEnd && !battleMgr.VfxMgr.IsEnd)
			{
				yield return null;
			}
			if (!IsBattleEnd && SELF.IsSelfTurn)
			{
				RegisterEmote(_emoteCtrl.OnAllyTurnEnd());
				TurnEnd();
			}
			_isTurnRunning = false;
			_turnCoroutine = null;
		}

		/// <summary>
		/// What the AI's actions change in the battle: points, hand, the cards in play and how often
		/// they may attack, the opposing leader's life.
		/// </summary>
		private string GetBattleStateKey()
		{
			var key = new System.Text.StringBuilder();
			key.Append(SELF.Pp).Append('/').Append((int)SELF.CurrentEpCount).Append('/').Append(SELF.HandCardList.Count).Append('/').Append(OPPONENT.Class.Life);
			for (int i = 0; i < SELF.InPlayCards.Count; i++)
			{
				BattleCardBase card = SELF.InPlayCards[i];
				key.Append('|').Append(card.Index).Append(':').Append(card.AttackableCount).Append(':').Append(card.IsEvolution ? 1 : 0);
			}
			for (int i = 0; i < OPPONENT.InPlayCards.Count; i++)
			{
				BattleCardBase card = OPPONENT.InPlayCards[i];
				key.Append('|').Append(card.Index).Append(':').Append(card.Life);
			}
			return key.ToString();
		}

		private void StartWeakLogicTimer()
		{
			BattleCoroutine battleCoroutine = BattleCoroutine.GetInstance();
			try
			{
				weakLogicCoroutine = battleCoroutine.StartCoroutine(WeakLogicTimerCoroutine());
			}
			catch (NullReferenceException)
			{
				// No coroutine host in this battle: the AI thinks at full depth all turn.
				weakLogicCoroutine = null;
			}
		}

		/// <summary>
		/// Counts the time spent thinking; when a decision takes too long the AI thinks less deeply
		/// for the rest of the turn.
		/// </summary>
		protected virtual IEnumerator WeakLogicTimerCoroutine()
		{
			_elapsedThinkingTime = 0f;
			_currentThinkingIntervalTime = 0f;
			while (!IsBattleEnd)
			{
				yield return null;
				float dt = Time.deltaTime;
				if (_enabledThinkingCounter)
				{
					_elapsedThinkingTime += dt;
				}
				if (IsThinkingInterval)
				{
					_currentThinkingIntervalTime -= dt;
				}
				_timeOverLogicSec = (int)_elapsedThinkingTime;
				if (!IsRunWeakLogic && _timeOverLogicSec > WEAK_LOGIC_SECONDS)
				{
					ChangeWeakLogic();
				}
			}
		}

		protected void ChangeWeakLogic()
		{
			IsRunWeakLogic = true;
		}

		/// <summary>
		/// Ends the AI's turn through the battle.
		/// </summary>
		public void TurnEnd()
		{
			IsStopThinkingLogic = true;
			ExecuteActionOperationQueue();
			OnBeforeTurnEnd();
			AttachedTagCollection.RemoveTurnEndInformation();
			if (battleMgr != null && !battleMgr.IsBattleEnd && SELF.IsSelfTurn)
			{
				battleMgr.VfxMgr.RegisterSequentialVfx(battleMgr.OperateMgr.TurnEndOperation(SELF.IsPlayer));
			}
		}

		protected virtual void OnBeforeTurnEnd()
		{
			if (weakLogicCoroutine != null)
			{
				BattleCoroutine.GetInstance().StopCoroutine(weakLogicCoroutine);
				weakLogicCoroutine = null;
			}
		}

		/// <summary>
		/// The AI gives up the battle.
		/// </summary>
		public virtual void Retire()
		{
			StopEnemyAI();
			if (battleMgr == null || SELF.Class.IsDead)
			{
				return;
			}
			battleMgr.VfxMgr.RegisterSequentialVfx(battleMgr.DeadClass(SELF.IsPlayer, BattleManagerBase.FINISH_TYPE.RETIRE));
			battleMgr.VfxMgr.RegisterSequentialVfx(InstantVfx.Create(() => battleMgr.InitiateGameEndSequence(!SELF.IsPlayer)));
		}

		public virtual void Disconnect()
		{
			_isConnectNetwork = false;
		}

		public virtual void Reconnect()
		{
			_isConnectNetwork = true;
		}

		public virtual void CleanupStackedAction()
		{
			IsStopThinkingLogic = true;
			ExecuteActionOperationQueue();
		}

		public virtual void RegistActionOperationQueue(Action action)
		{
			if (action != null)
			{
				AIOperationQueue.Enqueue(action);
			}
			CheckIsStackAction();
		}

		/// <summary>
		/// Sends every queued action to the battle, in order.
		/// </summary>
		public virtual void ExecuteActionOperationQueue()
		{
			while (AIOperationQueue.Count > 0)
			{
				AIOperationQueue.Dequeue()();
			}
			CheckIsStackAction();
		}

		protected virtual void CheckIsStackAction()
		{
			_isStackAction = AIOperationQueue.Count > 0;
		}

		/// <summary>
		/// A short pause before the next decision, as a player would take.
		/// </summary>
		protected virtual void SetupThinkingInterval()
		{
			_enabledThinkingCounter = false;
			_currentThinkingIntervalTime = 0f;
		}

		#endregion

		#region emotes

		public virtual VfxBase GetEmote(AIEmoteCmdType cmdType, AISituationInfo situation = null, ClassCharaPrm.EmotionType receivedEmoteType = ClassCharaPrm.EmotionType.NULL, int emoteInput = -1)
		{
			AIEmoteCmd cmd = null;
			switch (cmdType)
			{
			case AIEmoteCmdType.ON_ALLY_TURN_START:
			case AIEmoteCmdType.ON_ITERATION_START:
			case AIEmoteCmdType.ON_FIRST_TURN:
				cmd = _emoteCtrl.OnAllyTurnStart();
				break;
			case AIEmoteCmdType.ON_ALLY_TURN_END:
				cmd = _emoteCtrl.OnAllyTurnEnd();
				break;
			case AIEmoteCmdType.ON_OPPONENT_TURN_START:
				cmd = _emoteCtrl.OnOpponentTurnStart();
				break;
			case AIEmoteCmdType.ON_RECEIVE:
				cmd = _emoteCtrl.OnOpponentEmotion(receivedEmoteType);
				break;
			case AIEmoteCmdType.ON_CARD_PLAY_ALLY:
				cmd = _emoteCtrl.OnCardPlay(situation);
				break;
			case AIEmoteCmdType.ON_CARD_DESTROY:
				cmd = _emoteCtrl.OnCardDestroy(situation);
				break;
			case AIEmoteCmdType.ON_ALLY_EVOLUTION:
				cmd = _emoteCtrl.OnAllyEvolution(situation);
				break;
			}
			return CreateEmoteVfx(cmd);
		}

		private VfxBase CreateEmoteVfx(AIEmoteCmd cmd)
		{
			if (cmd == null || SELF == null || SELF.Emotion == null || !SELF.Emotion.Enable)
			{
				return NullVfx.GetInstance();
			}
			int key = (int)cmd.EmotionType;
			_emotePlayCount[key] = GetEmotePlayCount(key) + 1;
			return SELF.Emotion.PlayEmotion(cmd.EmotionType, 0f);
		}

		private void RegisterEmote(AIEmoteCmd cmd)
		{
			if (cmd != null && battleMgr != null)
			{
				battleMgr.VfxMgr.RegisterImmediateVfx(CreateEmoteVfx(cmd));
			}
		}

		#endregion
	}
}
