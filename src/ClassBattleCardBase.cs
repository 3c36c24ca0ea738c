using System;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;

/// <summary>
/// A side's leader. It has life but no cost or attack; at zero life its side loses.
/// </summary>
public class ClassBattleCardBase : BattleCardBase
{
    /// <summary>A leader starts with this much life.</summary>
    public const int CLASS_MAX_LIFE = 20;

    /// <summary>At or below this life a leader is in vengeance.</summary>
    public const int BERSERK_LIFE = 10;

    private bool _isBerserk;

    public int CharaId { get; private set; }

    public event Func<BattleCardBase, SkillProcessor, VfxBase> OnRetire;
    public event Action OnDamageDestroy;
    /// <summary>Raised when vengeance starts or ends (with whether a skill forced it); the handlers' effects play then.</summary>
    public event Func<bool, VfxBase> OnBerserkCheck;

    public ClassBattleCardBase(BuildInfo buildInfo, int charaId) : base(buildInfo)
    {
        CharaId = charaId;
    }

    protected override IBattleCardView CreateView(BattleCardView.BuildInfo buildInfo, bool isNullView)
    {
        if (isNullView)
        {
            return new NullClassBattleCardView(buildInfo);
        }
        return IsPlayer ? (IBattleCardView)new PlayerClassBattleCardView(buildInfo) : new EnemyClassBattleCardView(buildInfo);
    }

    protected override ICardVfxCreator CreateVfxCreator(bool isPlayer, IBattleCardView battleCardView, bool isNullView)
    {
        var view = battleCardView as ClassBattleCardViewBase;
        if (isNullView || view == null)
        {
            return NullCardVfxCreator.GetInstance();
        }
        var playerView = SelfBattlePlayer != null ? SelfBattlePlayer.BattleView : null;
        return isPlayer ? (ICardVfxCreator)new PlayerClassCardVfxCreator(view, playerView, _buildInfo.ResourceMgr) : new EnemyClassCardVfxCreator(view, playerView, _buildInfo.ResourceMgr);
    }

    public IClassBattleCardView ClassBattleCardView { get { return BattleCardView as IClassBattleCardView; } }

    public override bool IsClass { get { return true; } }
    public override bool IsInplay { get { return true; } }
    public override CardBasePrm.CharaType CharType { get { return CardBasePrm.CharaType.CLASS; } }
    public override int BaseCost { get { return 0; } }
    public override int BaseAtk { get { return 0; } }
    public override int BaseMaxLife { get { return CLASS_MAX_LIFE; } }

    public bool IsBerserk { get { return _isBerserk; } }

    public override int TakeDamage(int damage, bool isSkillDamage)
    {
        int dealt = base.TakeDamage(damage, isSkillDamage);
        CheckBerserk();
        if (IsDead)
        {
            OnDamageDestroy?.Invoke();
        }
        return dealt;
    }

    /// <summary>Tells the listeners when the leader goes into vengeance (or a skill forces it).</summary>
    public void CheckBerserk()
    {
        bool isForce = SkillApplyInformation.IsForceBerserk;
        bool isBerserk = Life <= BERSERK_LIFE || isForce;
        if (isBerserk != _isBerserk)
        {
            _isBerserk = isBerserk;
            SelfBattlePlayer.BattleMgr.VfxMgr.RegisterSequentialVfx(OnBerserkCheck.GetAllFuncVfxResults(isForce));
        }
    }

    /// <summary>A leader is never on the field as a card; its fall only shows.</summary>
    public override VfxBase RemoveFromInPlay()
    {
        return VfxCreator.CreateDestroy(DeathTypeInfo, SelfBattlePlayer);
    }

    /// <summary>The side gives up: the leader's life goes to zero.</summary>
    public VfxBase Retire()
    {
        TakeDamage(Life, false);
        return InvokeAll(OnRetire, new SkillProcessor());
    }
}
