using System;
using System.Collections.Generic;
using System.Linq;
using Wizard.Battle.View.Vfx;

/// <summary>
/// The moves a side makes on its turn: play a card, attack, evolve, choose targets and end the
/// turn. Each checks the rules, changes the battle, and returns the effect that shows it.
/// </summary>
public class OperateMgr
{
    private readonly BattleManagerBase _battleMgr;
    private TouchControl _touchControl;
    private BattleCardBase _selectingCard;
    private readonly List<BattleCardBase> _selectedCards = new List<BattleCardBase>();
    private readonly Wizard.Battle.ActionProcessor _playerActionProcessor = new Wizard.Battle.ActionProcessor();
    private readonly Wizard.Battle.ActionProcessor _enemyActionProcessor = new Wizard.Battle.ActionProcessor();

    /// <summary>Runs when a side ends its turn through this manager.</summary>
    public event Action OnTurnEnd;
    /// <summary>The player's own moves, as a tutorial follows them.</summary>
    public event Action OnBeforePlayerTurnEnd;
    // the player's set card, attack and evolve: the listeners' effects (a tutorial's next
    // instruction) play after the operation's own
    public event Func<VfxBase> OnPlayerSetCard;
    public event Func<BattleCardBase, BattleCardBase, VfxBase> OnPlayerAttack;
    public event Func<VfxBase> OnPlayerEvolve;
    public event Func<VfxBase> OnPlayerBattleCardSelect;

    public OperateMgr(BattleManagerBase battleMgr)
    {
        _battleMgr = battleMgr;
    }

    /// <summary>Tells what the given side's actions were once they ran.</summary>
    public Wizard.Battle.ActionProcessor GetActionProcessor(bool isPlayer)
    {
        return isPlayer ? _playerActionProcessor : _enemyActionProcessor;
    }

    public void SetTouchControl(TouchControl touchControl)
    {
        _touchControl = touchControl;
    }

    public void SetUpRecoveryEvent(OperateMgr recoveryOperateMgr)
    {
        recoveryOperateMgr.OnTurnEnd += () => OnTurnEnd?.Invoke();
    }

    #region play

    /// <summary>
    /// Puts a card from hand onto the field (or into the cemetery for a spell) and pays for it.
    /// The card's skills run when PlayCard follows.
    /// </summary>
    public VfxBase InitSetCard(BattleCardBase card, bool isSelfTurn, bool hasSelectSkill, bool isRecovery = false, bool isVirtual = false, bool isShowTransformEffect = false, bool triggerFanfare = true, bool isConfirmFusion = false, bool playSoundConfirmation = true)
    {
        // a card is set on its own side's turn (the callers' flag tells the player's side from the opponent's)
        if (!card.SelfBattlePlayer.IsSelfTurn || _battleMgr.IsBattleEnd)
        {
            return NullVfx.GetInstance();
        }
        var player = card.SelfBattlePlayer;
        if (!player.PlayCard(card))
        {
            return NullVfx.GetInstance();
        }
        VfxBase listeners = player.IsPlayer ? OnPlayerSetCard.GetAllFuncVfxResults() : NullVfx.GetInstance();
        var sequence = SequentialVfxPlayer.Create(Array.Empty<VfxBase>());
        sequence.Register(player.UsePp());
        if (!isVirtual)
        {
            sequence.Register(InstantVfx.Create(() => player.BattleView.RegisterPlayCard(card)));
        }
        if (triggerFanfare && !hasSelectSkill)
        {
            sequence.Register(PlayCard(card, isSelfTurn, null, isRecovery));
        }
        sequence.Register(listeners);
        return sequence;
    }

    /// <summary>
    /// The card has been set: its play is complete. With a card still in hand it is set first.
    /// Then the battle result is judged, since a played card can end the battle.
    /// </summary>
    public VfxBase PlayCard(BattleCardBase card, bool isSelfTurn, List<BattleCardBase> skillTargetList, bool isRecovery, SkillBase selectSkill = null)
    {
        var sequence = SequentialVfxPlayer.Create(Array.Empty<VfxBase>());
        if (card.IsInHand)
        {
            if (!isSelfTurn || !card.SelfBattlePlayer.PlayCard(card))
            {
                return NullVfx.GetInstance();
            }
            sequence.Register(card.SelfBattlePlayer.UsePp());
        }
        if (skillTargetList != null)
        {
            card.SelfBattlePlayer.LastTargetCardsList.Clear();
            card.SelfBattlePlayer.LastTargetCardsList.AddRange(skillTargetList);
        }
        sequence.Register(SkillProcessor.CallPlay(card, skillTargetList));
        GetActionProcessor(card.IsPlayer).PlayCard(card, skillTargetList);
        sequence.Register(DestroyDeadCards());
        sequence.Register(card.SelfBattlePlayer.UpdateHandCardsCost(false));
        sequence.Register(_battleMgr.JudgeBattleResult());
        return sequence;
    }

    public VfxBase FusionCard(BattleCardBase card, bool isSelfTurn, List<BattleCardBase> ingredientCards)
    {
        if (!isSelfTurn || !card.IsInHand || ingredientCards == null)
        {
            return NullVfx.GetInstance();
        }
        foreach (var ingredient in ingredientCards.Where(c => c.IsInHand && c != card))
        {
            ingredient.DeathTypeInfo.UseFusionIngredient = true;
            card.SelfBattlePlayer.Discard(ingredient);
        }
        return card.SelfBattlePlayer.UpdateHandCardsCost(false);
    }

    #endregion

    /// <summary>Both leaders and both fields, the side whose turn it is first.</summary>
    private IEnumerable<BattleCardBase> AllInPlayCards()
    {
        var turnPlayer = _battleMgr.TurnPlayer;
        return turnPlayer.ClassAndInPlayCardList.Concat(_battleMgr.GetBattlePlayer(!turnPlayer.IsPlayer).ClassAndInPlayCardList);
    }

    #region attack

    /// <summary>Whether the attacker may attack the target now.</summary>
    public bool CanAttack(BattleCardBase attacker, BattleCardBase target)
    {
        if (attacker == null || target == null || _battleMgr.IsBattleEnd)
        {
            return false;
        }
        if (!attacker.Attackable || !attacker.AreCanAttackConditionsFulfilled)
        {
            return false;
        }
        if (target.SelfBattlePlayer == attacker.SelfBattlePlayer || !(target.IsInplay && (target.IsUnit || target.IsClass)))
        {
            return false;
        }
        if (!target.AreCanBeAttackedConditionsFulfilled)
        {
            return false;
        }
        return !target.CantBeFocusedAttack(attacker);
    }

    /// <summary>The damage each side of an attack takes; a leader strikes no blow back.</summary>
    public static void AttackDamage(BattleCardBase attacker, BattleCardBase target, out int damageToTarget, out int damageToAttacker)
    {
        damageToTarget = attacker.Atk;
        damageToAttacker = target.IsClass ? 0 : target.Atk;
    }

    /// <summary>
    /// One card attacks another: each deals its attack to the other, a leader strikes no blow
    /// back. Cards left without life are destroyed, and the battle result is judged.
    /// </summary>
    public VfxBase Attack(BattleCardBase attacker, BattleCardBase target, bool isSelfTurn)
    {
        if (!isSelfTurn || !CanAttack(attacker, target))
        {
            return NullVfx.GetInstance();
        }
        attacker.CountAttack();
        VfxBase listeners = attacker.IsPlayer ? OnPlayerAttack.GetAllFuncVfxResults(attacker, target) : NullVfx.GetInstance();
        GetActionProcessor(attacker.IsPlayer).Attack(attacker, target);
        var sequence = SequentialVfxPlayer.Create(Array.Empty<VfxBase>());
        sequence.Register(SkillProcessor.CallAttack(attacker, target, false));
        if (attacker.IsDead || !target.IsInplay)
        {
            // A skill before the blow removed one of them: the attack does not land.
            sequence.Register(DestroyDeadCards());
            sequence.Register(_battleMgr.JudgeBattleResult());
            sequence.Register(listeners);
            return sequence;
        }
        sequence.Register(attacker.VfxCreator.CreateAttack(attacker.BattleCardView, target.BattleCardView));
        int toTarget, toAttacker;
        AttackDamage(attacker, target, out toTarget, out toAttacker);
        sequence.Register(target.Damage(toTarget, false));
        RecordAttackDamage(attacker, target, toTarget);
        if (toAttacker > 0)
        {
            sequence.Register(attacker.Damage(toAttacker, false));
            RecordAttackDamage(target, attacker, toAttacker);
        }
        Wizard.Battle.UI.BattleLogManager.GetInstance().AddLogAttack(attacker, target, toTarget, toAttacker);
        if (attacker.SkillApplyInformation.IsDrain && toTarget > 0)
        {
            sequence.Register(DrainHeal(attacker, toTarget));
        }
        if (target.IsClass)
        {
            target.SelfBattlePlayer.DamageClassFromOpponent += toTarget;
        }
        else
        {
            target.SelfBattlePlayer.DamageUnitFromOpponent += toTarget;
            attacker.SelfBattlePlayer.DamageUnitFromOpponent += toAttacker;
        }
        sequence.Register(SkillProcessor.CallAttack(attacker, target, true));
        sequence.Register(DestroyDeadCards());
        sequence.Register(_battleMgr.JudgeBattleResult());
        sequence.Register(listeners);
        return sequence;
    }

    /// <summary>The blow is kept in both cards' records: damage taken and damage dealt.</summary>
    private static void RecordAttackDamage(BattleCardBase dealer, BattleCardBase taker, int damage)
    {
        if (damage <= 0)
        {
            return;
        }
        taker.SkillApplyInformation.AddDamageRecord(damage);
        dealer.SkillApplyInformation.AddCausedDamageRecord(damage);
    }

    /// <summary>A follower with drain heals its leader by the damage it dealt; the heal is recorded.</summary>
    private static VfxBase DrainHeal(BattleCardBase attacker, int damage)
    {
        var player = attacker.SelfBattlePlayer;
        var leader = player.Class;
        if (leader == null)
        {
            return NullVfx.GetInstance();
        }
        int before = leader.Life;
        var vfx = leader.Healing(damage);
        leader.SkillApplyInformation.AddHealRecord(leader.Life - before, true);
        player.RecordHealing(leader);
        Wizard.Battle.UI.BattleLogManager.GetInstance().AddLogHeal(leader, leader.Life - before, null);
        return vfx;
    }

    /// <summary>
    /// Every follower without life left goes to its owner's cemetery (its skills of leaving play
    /// run as it goes). Skills that destroy more are followed until no card is left without life.
    /// </summary>
    public VfxBase DestroyDeadCards()
    {
        var sequence = SequentialVfxPlayer.Create(Array.Empty<VfxBase>());
        var dead = AllInPlayCards().Where(c => !c.IsClass && c.IsDead).ToList();
        while (dead.Count > 0)
        {
            foreach (var card in dead)
            {
                var player = card.SelfBattlePlayer;
                sequence.Register(card.VfxCreator.CreateDestroy(card.DeathTypeInfo, player));
                sequence.Register(player.DestroyInPlay(card));
            }
            dead = AllInPlayCards().Where(c => !c.IsClass && c.IsDead).ToList();
        }
        return sequence;
    }

    #endregion

    #region evolution

    public void BeforeEvolutionCard(BattleCardBase card)
    {
        _selectingCard = card;
    }

    /// <summary>
    /// Evolves a follower with an evolution point: it may attack followers at once, and the
    /// evolution is counted for the turn.
    /// </summary>
    public VfxBase EvolutionCard(BattleCardBase card, bool isSelfTurn, List<BattleCardBase> skillTargetList, SkillBase selectSkill = null)
    {
        if (!isSelfTurn || !card.CanEvolution(false, true))
        {
            return NullVfx.GetInstance();
        }
        var player = card.SelfBattlePlayer;
        player.UseEp();
        player.RecordEvolve(card);
        VfxBase listeners = player.IsPlayer ? OnPlayerEvolve.GetAllFuncVfxResults() : NullVfx.GetInstance();
        var sequence = SequentialVfxPlayer.Create(Array.Empty<VfxBase>());
        sequence.Register(card.Evolve());
        Wizard.Battle.UI.BattleLogManager.GetInstance().AddLogEvolve(card, null);
        if (skillTargetList != null)
        {
            player.LastTargetCardsList.Clear();
            player.LastTargetCardsList.AddRange(skillTargetList);
        }
        sequence.Register(SkillProcessor.CallEvolve(card, skillTargetList));
        GetActionProcessor(card.IsPlayer).Evolve(card, skillTargetList);
        sequence.Register(DestroyDeadCards());
        sequence.Register(_battleMgr.JudgeBattleResult());
        _selectingCard = null;
        sequence.Register(listeners);
        return sequence;
    }

    #endregion

    #region choosing targets

    public VfxBase StartSelectCard(BattleCardBase actCard, bool isEvolve)
    {
        _selectingCard = actCard;
        _selectedCards.Clear();
        return NullVfx.GetInstance();
    }

    public VfxBase SelectCard(BattleCardBase target, bool isEvolve)
    {
        if (!_selectedCards.Contains(target))
        {
            _selectedCards.Add(target);
        }
        return NullVfx.GetInstance();
    }

    /// <summary>The targets are chosen: the card being played or evolved finishes with them.</summary>
    public VfxBase CompleteSelectCard(BattleCardBase target, bool isEvolve = false)
    {
        SelectCard(target, isEvolve);
        var card = _selectingCard;
        var targets = new List<BattleCardBase>(_selectedCards);
        _selectingCard = null;
        _selectedCards.Clear();
        if (card == null)
        {
            return NullVfx.GetInstance();
        }
        return isEvolve ? EvolutionCard(card, card.IsSelfTurn, targets) : PlayCard(card, card.IsSelfTurn, targets, false);
    }

    public VfxBase CancelSelect(bool isEvolve)
    {
        _selectingCard = null;
        _selectedCards.Clear();
        return NullVfx.GetInstance();
    }

    /// <summary>The choice of targets for the card was given up (or, completed, is over).</summary>
    public VfxBase SelectCancel(BattleCardBase actCard, bool isEvolve = false, bool isServer = true, bool completed = false, bool isTransformSkill = false)
    {
        if (_selectingCard == actCard)
        {
            _selectingCard = null;
        }
        _selectedCards.Clear();
        if (actCard != null)
        {
            actCard.SelfBattlePlayer.BattleView.StopShowSelect(actCard, completed, false, isTransformSkill);
        }
        return NullVfx.GetInstance();
    }

    public VfxBase StartChoiceCard(BattleCardBase actCard, bool isEvolve)
    {
        return StartSelectCard(actCard, isEvolve);
    }

    public VfxBase CompleteChoiceCard(BattleCardBase chosenCard, bool isEvolve, List<BattleCardBase> chosenCards)
    {
        if (chosenCards != null)
        {
            foreach (var card in chosenCards)
            {
                SelectCard(card, isEvolve);
            }
        }
        return CompleteSelectCard(chosenCard, isEvolve);
    }

    public VfxBase CancelChoice(bool isEvolve)
    {
        return CancelSelect(isEvolve);
    }

    public VfxBase StartFusionSelect(BattleCardBase actCard)
    {
        return StartSelectCard(actCard, false);
    }

    public VfxBase CancelFusion()
    {
        return CancelSelect(false);
    }

    /// <summary>
    /// A target is picked for the card's skill (by the user, the computer or a replay). The card is
    /// played or evolved with its targets afterwards; recorded picks go with it.
    /// </summary>
    public VfxBase BattleCardSelect(BattleCardBase actCard, List<BattleCardBase> targets, bool isPlayCard, bool isRecordCard, bool isAccelerate = false)
    {
        if (isRecordCard && targets != null)
        {
            if (_selectingCard == null)
            {
                _selectingCard = actCard;
            }
            foreach (var target in targets)
            {
                SelectCard(target, !isPlayCard);
            }
        }
        return actCard.IsPlayer ? OnPlayerBattleCardSelect.GetAllFuncVfxResults() : NullVfx.GetInstance();
    }

    public VfxBase BattleCardSelect(BattleCardBase actCard, BattleCardBase target, bool isPlayCard, bool isRecordCard, bool isTransformSkill = false)
    {
        return BattleCardSelect(actCard, target != null ? new List<BattleCardBase> { target } : null, isPlayCard, isRecordCard);
    }

    #endregion

    #region turn end

    /// <summary>The side whose turn it is ends it; the other side's turn starts.</summary>
    public VfxBase TurnEndOperation(bool isPlayer)
    {
        var player = _battleMgr.GetBattlePlayer(isPlayer);
        if (!player.IsSelfTurn || _battleMgr.IsBattleEnd)
        {
            return NullVfx.GetInstance();
        }
        if (isPlayer)
        {
            OnBeforePlayerTurnEnd?.Invoke();
        }
        OnTurnEnd?.Invoke();
        return _battleMgr.TurnEnd(player);
    }

    /// <summary>The user ends their turn.</summary>
    public VfxBase PlayerTurnEnd(bool isAuto)
    {
        return TurnEndOperation(true);
    }

    /// <summary>Clears the selection UI of both sides.</summary>
    public void AllClearBattleView()
    {
        _battleMgr.BattlePlayer.BattleView.AllClear();
        _battleMgr.BattleEnemy.BattleView.AllClear();
    }

    #endregion
}
