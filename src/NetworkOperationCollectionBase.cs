/*
 * Replays the actions of one received message by mapping each action's order to an OperateMgr call
 * and collecting the resulting effects in a sequential player. Cards are found by index on the
 * acting side or on the other side. Skill targets come from a list that names a side and an index.
 * Anything that cannot be resolved yields NullVfx instead of an operation. The watch subclass runs
 * a cancel step first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wizard.Battle.View.Vfx;

/// <summary>
/// The operations of one received message (PlayActions, TurnEndActions), replayed on the side
/// that sent them: each action names its kind ("order") and the cards by index.
/// </summary>
public abstract class NetworkOperationCollectionBase
{
    /// <summary>
    /// Compared with the ToString of the action's order value; any other order gives NullVfx.
    /// </summary>
    public const string ORDER_PLAY_CARD = "playCard";
    public const string ORDER_ATTACK = "attack";
    public const string ORDER_EVOLUTION = "evolution";
    public const string KEY_TARGETS = "targets";
    public const string KEY_TARGET = "target";

    protected readonly NetworkBattleManagerBase _battleMgr;
    protected readonly OperateMgr _operateMgr;
    protected readonly NetworkBattleReceiver.ReceiveData _receivedData;
    protected readonly NetworkBattleData _networkBattleData;
    /// <summary>
    /// GetBattlePlayer(_isPlayer) is the acting side and GetBattlePlayer(!_isPlayer) is the other,
    /// for both cards and targets.
    /// </summary>
    protected readonly bool _isPlayer;

    protected NetworkOperationCollectionBase(NetworkBattleManagerBase battleMgr, OperateMgr operateMgr, NetworkBattleReceiver.ReceiveData receivedData, NetworkBattleData networkBattleData, bool isPlayer)
    {
        _battleMgr = battleMgr;
        _operateMgr = operateMgr;
        _receivedData = receivedData;
        _networkBattleData = networkBattleData;
        _isPlayer = isPlayer;
    }

    /// <summary>Every action of the message, one after the other.</summary>
    public virtual VfxBase Execute()
    {
        SequentialVfxPlayer player = SequentialVfxPlayer.Create();
        // Every entry must be a Dictionary<string, object>; the foreach cast throws on anything
        // else, unlike FindTargets, which skips such entries.
        foreach (Dictionary<string, object> action in _receivedData.actions)
        {
            player.Register(ExecuteAction(action));
        }
        return player;
    }

    protected virtual VfxBase ExecuteAction(Dictionary<string, object> action)
    {
        object order;
        if (!action.TryGetValue(RegisterActionManager.ORDER_KEY, out order) || order == null)
        {
            return NullVfx.GetInstance();
        }
        BattlePlayerBase side = _battleMgr.GetBattlePlayer(_isPlayer);
        BattlePlayerBase other = _battleMgr.GetBattlePlayer(!_isPlayer);
        // A missing or unparsable idx becomes -1, which finds only a card whose Index is -1.
        BattleCardBase card = FindCard(side, GetInt(action, "idx"));
        switch (order.ToString())
        {
            case ORDER_PLAY_CARD:
                return card == null ? NullVfx.GetInstance() : _operateMgr.PlayCard(card, true, FindTargets(action), true);
            case ORDER_ATTACK:
                // The attack target is looked up on the other side under target, and the attack
                // happens only if both cards are found.
                BattleCardBase target = FindCard(other, GetInt(action, KEY_TARGET));
                return card == null || target == null ? NullVfx.GetInstance() : _operateMgr.Attack(card, target, true);
            case ORDER_EVOLUTION:
                return card == null ? NullVfx.GetInstance() : _operateMgr.EvolutionCard(card, true, FindTargets(action));
            default:
                return NullVfx.GetInstance();
        }
    }

    /// <summary>Skill targets named by side ("self") and index.</summary>
    protected List<BattleCardBase> FindTargets(Dictionary<string, object> action)
    {
        List<BattleCardBase> targets = new List<BattleCardBase>();
        object value;
        // With no targets list the result is empty, so playCard and evolution still go ahead
        // without targets.
        if (!action.TryGetValue(KEY_TARGETS, out value) || !(value is IEnumerable<object>))
        {
            return targets;
        }
        foreach (Dictionary<string, object> entry in ((IEnumerable<object>)value).OfType<Dictionary<string, object>>())
        {
            // A missing self reads as -1, which is not 0, so {"idx": 3} is looked up on the acting
            // side; only a self of 0 picks the other side.
            bool isSelf = GetInt(entry, "self") != 0;
            // Targets that cannot be found are dropped, so the list can be shorter than the
            // message's.
            BattleCardBase target = FindCard(_battleMgr.GetBattlePlayer(isSelf ? _isPlayer : !_isPlayer), GetInt(entry, "idx"));
            if (target != null)
            {
                targets.Add(target);
            }
        }
        return targets;
    }

    protected static BattleCardBase FindCard(BattlePlayerBase side, int index)
    {
        // The class card is checked first, then hand cards, then cards in play; the first with a
        // matching Index wins.
        if (side.Class != null && side.Class.Index == index)
        {
            return side.Class;
        }
        return side.HandCardList.Concat(side.InPlayCards).FirstOrDefault(c => c != null && c.Index == index);
    }

    protected static int GetInt(Dictionary<string, object> data, string key)
    {
        object value;
        int result;
        // Parses the value's text: 7, 7L and "7" give 7, while 7.5, other text and missing keys
        // give -1.
        return data.TryGetValue(key, out value) && value != null && int.TryParse(value.ToString(), out result) ? result : -1;
    }

    /// <summary>A touch the sender made (shown only while watching).</summary>
    public virtual void SelectObjectOperation()
    {
    }

    /// <summary>
    /// Empty here and in both subclasses below, like the hooks around it.
    /// </summary>
    public virtual void TurnEndReady()
    {
    }

    public virtual void SlideObject()
    {
    }
}

/// <summary>The opponent's operations in a live battle.</summary>
public class NetworkOperationCollection : NetworkOperationCollectionBase
{
    public NetworkOperationCollection(NetworkBattleManagerBase battleMgr, OperateMgr operateMgr, NetworkBattleReceiver.ReceiveData receivedData, NetworkBattleData networkBattleData, bool isPlayer)
        : base(battleMgr, operateMgr, receivedData, networkBattleData, isPlayer)
    {
    }
}

/// <summary>
/// Either side's operations in a watched battle: a play still being chosen on the watched screen
/// is cancelled before the received one replays.
/// </summary>
public class WatchOperationCollection : NetworkOperationCollectionBase
{
    public WatchOperationCollection(NetworkBattleManagerBase battleMgr, OperateMgr operateMgr, NetworkBattleReceiver.ReceiveData receivedData, NetworkBattleData networkBattleData, bool isPlayer)
        : base(battleMgr, operateMgr, receivedData, networkBattleData, isPlayer)
    {
    }

    public override VfxBase Execute()
    {
        // Runs before base.Execute, so the cancel step always comes before the replayed actions.
        CheckStateAndCancel(null, null, _isPlayer);
        return base.Execute();
    }

    /// <summary>A selection left open on the watched side is closed.</summary>
    protected virtual void CheckStateAndCancel(PlayHandCardReflection networkPlayCardAction, InPlayCardReflection networkInPlayAction, bool isPlayer)
    {
        // Each reflection is cancelled for the given side only when one is passed in.
        if (networkPlayCardAction != null)
        {
            networkPlayCardAction.CancelSelect(isPlayer);
        }
        if (networkInPlayAction != null)
        {
            networkInPlayAction.CancelSelect(isPlayer);
        }
    }
}
