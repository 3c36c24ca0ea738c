using System.Collections.Generic;
using System.Linq;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;

/// <summary>
/// The player's choice of an attack: the attacker lifts while a target is sought, and the pairs
/// chosen wait until their attacks have played.
/// </summary>
public class AttackSelectControl
{
    /// <summary>An attacker and the card it attacks.</summary>
    public class AttackPair
    {
        /// <summary>One card of the pair, and whether it stands ready for the attack's effect.</summary>
        public class Participant
        {
            public IBattleCardView _cardView;
            public bool _isReady;

            public Participant(IBattleCardView cardView)
            {
                _cardView = cardView;
            }
        }

        public IBattleCardView AttackInitiator { get; private set; }
        public IBattleCardView AttackTarget { get; private set; }
        public Participant _attackInitiator;
        public Participant _attackTarget;

        /// <summary>Whether the target is already in place (a card that cannot be moved is not brought up).</summary>
        public bool IsTargetReady { get; set; }

        public AttackPair(IBattleCardView attackInitiator, IBattleCardView attackTarget)
        {
            AttackInitiator = attackInitiator;
            AttackTarget = attackTarget;
            _attackInitiator = new Participant(attackInitiator);
            _attackTarget = new Participant(attackTarget);
        }

        public AttackPair(AttackPair attackPair) : this(attackPair.AttackInitiator, attackPair.AttackTarget)
        {
        }
    }

    private readonly List<AttackPair> _attackPairs = new List<AttackPair>();
    private BattleCardBase _attackInitiator;
    private IBattleCardView _attackTarget;

    public BattleCardBase AttackInitiator { get { return _attackInitiator; } }
    public IBattleCardView AttackTarget { get { return _attackTarget; } }

    /// <summary>A card is picked up to attack: it lifts from the field.</summary>
    public virtual void RegisterAttackInitiator(BattleCardBase attackCard, BattlePlayerBase opponent)
    {
        _attackInitiator = attackCard;
        _attackTarget = null;
        StartCardIdling(attackCard.BattleCardView);
    }

    public virtual void RegisterAttackTarget(IBattleCardView target)
    {
        _attackTarget = target;
    }

    /// <summary>The choice is given up (or done): the attacker settles back unless it attacks.</summary>
    public virtual void CancelAttackSelect(bool isAttack, BattlePlayerBase opponent)
    {
        if (_attackInitiator != null && !isAttack && IsCardTranslatable(_attackInitiator.BattleCardView))
        {
            BattleManagerBase.GetIns().VfxMgr.RegisterImmediateVfx(ResetCardAfterAttack(_attackInitiator.BattleCardView));
        }
        _attackInitiator = null;
        _attackTarget = null;
    }

    /// <summary>Lets a lifted attacker follow the chosen target each frame.</summary>
    public virtual void Update()
    {
        if (_attackInitiator != null && _attackInitiator.BattleCardView.GameObject == null)
        {
            _attackInitiator = null;
        }
    }

    public virtual void RegisterAttackPair(AttackPair attackPair)
    {
        _attackPairs.Add(attackPair);
    }

    public virtual VfxBase RemoveAttackPairVfx(IBattleCardView attackInitiator, IBattleCardView attackTarget)
    {
        return InstantVfx.Create(() => _attackPairs.RemoveAll(p => p.AttackInitiator == attackInitiator && p.AttackTarget == attackTarget));
    }

    /// <summary>Sets a card that attacked back down on the field.</summary>
    public virtual VfxBase ResetCardAfterAttack(IBattleCardView cardToReset)
    {
        if (!IsCardTranslatable(cardToReset))
        {
            return NullVfx.GetInstance();
        }
        return new FallToGroundVfx(cardToReset.CardWrapObject);
    }

    /// <summary>Lifts a card that waits to attack.</summary>
    public virtual void StartCardIdling(IBattleCardView battleCardView)
    {
        battleCardView.InPlayModelActive = true;
    }

    /// <summary>A card may be moved about unless another attack still holds it.</summary>
    public bool IsCardTranslatable(IBattleCardView cardView)
    {
        return cardView != null && cardView.CardWrapObject != null
            && !_attackPairs.Any(p => p.AttackInitiator == cardView || p.AttackTarget == cardView);
    }
}
