using System.Collections.Generic;
using BrivoRix;
using Cute;

/// <summary>
/// Records the player's way through the game for the data reports: launch, the login screen,
/// the resource update, entering the main scene, and a log of the current solo battle with
/// the attack counts and the largest damage of the battle.
/// </summary>
public class NtLogManager
{
	public enum ATTACK_TIMES_TYPE
	{
		DIRECT,
		SPELL
	}

	private static NtLogManager _instance;

	// 攻撃回数 (自分か, 種類)
	private static readonly Dictionary<KeyValuePair<bool, ATTACK_TIMES_TYPE>, int> _attackTimes = new Dictionary<KeyValuePair<bool, ATTACK_TIMES_TYPE>, int>();

	// バトル中の自分の最大ダメージとそのカード
	public static int NtPlayererMaxDamage;
	public static int NtPlayererMaxDamageCardId;

	private NtBattleLog _battleLog;

	public long GameLaunchTime { get; private set; }
	public long LoginUITime { get; private set; }

	public static NtLogManager GetInstance()
	{
		if (_instance == null)
		{
			_instance = new NtLogManager();
		}
		return _instance;
	}

	/// <summary>
	/// Unix time in seconds.
	/// </summary>
	public static long timeScene1970()
	{
		return TimeUtil.GetTimeStampFromDevice();
	}

	public static int getNtAttackTimes(bool isPlayer, ATTACK_TIMES_TYPE type)
	{
		int times;
		return _attackTimes.TryGetValue(new KeyValuePair<bool, ATTACK_TIMES_TYPE>(isPlayer, type), out times) ? times : 0;
	}

	public void onGameLaunch()
	{
		GameLaunchTime = timeScene1970();
	}

	public void onEnterLoginUI()
	{
		LoginUITime = timeScene1970();
	}

	public void onResStartUpdate()
	{
		NtDRPF.Update(0);
	}

	public void onResFinishUpdate(bool isSuccess)
	{
		NtDRPF.Update(isSuccess ? 1 : 2);
	}

	public void onStartEnterMainScene()
	{
		NtDRPF.Load(0);
	}

	public void onEnterMainScene()
	{
		NtDRPF.Load(1);
	}

	/// <summary>
	/// A practice battle with the deck starts.
	/// </summary>
	public void OnPracticeStart(int deckId)
	{
		StartBattleLog(deckId, 0);
	}

	/// <summary>
	/// A story battle with the deck starts.
	/// </summary>
	public void onQuestStart(int storyId, int deckId)
	{
		StartBattleLog(deckId, storyId);
	}

	public void retireBattle(bool isRetire)
	{
		if (_battleLog != null)
		{
			_battleLog.is_retire = isRetire;
			_battleLog.endTime = timeScene1970();
		}
	}

	/// <summary>
	/// The log of the current solo battle, or null when none has started.
	/// </summary>
	public NtBattleLog getBattleLog()
	{
		return _battleLog;
	}

	private void StartBattleLog(int deckId, int storyId)
	{
		_attackTimes.Clear();
		NtPlayererMaxDamage = 0;
		NtPlayererMaxDamageCardId = 0;
		_battleLog = new NtBattleLog();
		_battleLog.deckId = deckId;
		_battleLog.storyId = storyId;
		_battleLog.startTime = timeScene1970();
	}
}
