using System.Collections.Generic;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;

/// <summary>
/// Shows, before a move is made, what it would do: the damage each card would take and which
/// would be destroyed.
/// </summary>
public class Prediction
{
    private readonly BattleManagerBase _battleMgr;
    private readonly List<IBattleCardView> _markedViews = new List<IBattleCardView>();
    private readonly List<BattleCardBase> _selectedCards = new List<BattleCardBase>();

    public Prediction(BattleManagerBase battleMgr)
    {
        _battleMgr = battleMgr;
    }

    /// <summary>Marks the attacker and the target with the damage they would take, or their death.</summary>
    public void Attack(BattleCardBase attacker, BattleCardBase target)
    {
        Clear();
        int toTarget, toAttacker;
        OperateMgr.AttackDamage(attacker, target, out toTarget, out toAttacker);
        Mark(target, toTarget);
        Mark(attacker, toAttacker);
    }

    /// <summary>Shows nothing yet for an evolution; marks are cleared until its targets are chosen.</summary>
    public void Evolve(BattleCardBase card)
    {
        Clear();
    }

    public void AddSelectCard(BattleCardBase card)
    {
        if (!_selectedCards.Contains(card))
        {
            _selectedCards.Add(card);
        }
    }

    public void SkillSelect(BattleCardBase actCard, BattleCardBase selectedCard, bool isEvolve)
    {
        AddSelectCard(selectedCard);
    }

    public void SkillSelectTransform(BattleCardBase actCard, BattleCardBase transformCard, BattleCardBase selectedCard)
    {
        AddSelectCard(selectedCard);
    }

    public void SkillSelectClear()
    {
        _selectedCards.Clear();
    }

    /// <summary>Takes every mark off.</summary>
    public void Clear()
    {
        foreach (var view in _markedViews)
        {
            if (view.HasChild(ForecastDeathIconAttachVfx.ICON))
            {
                view.DestroyChild(ForecastDeathIconAttachVfx.ICON);
            }
            if (view.HasChild(ForecastDamageIconAttachVfx.ICON))
            {
                view.DestroyChild(ForecastDamageIconAttachVfx.ICON);
            }
        }
        _markedViews.Clear();
        _selectedCards.Clear();
    }

    private void Mark(BattleCardBase card, int damage)
    {
        if (damage <= 0)
        {
            return;
        }
        var view = card.BattleCardView;
        VfxBase mark = damage >= card.Life
            ? (VfxBase)new ForecastDeathIconAttachVfx(view, _battleMgr.BattleResourceMgr)
            : new ForecastDamageIconAttachVfx(damage, view, _battleMgr.BattleResourceMgr);
        _battleMgr.VfxMgr.RegisterImmediateVfx(mark);
        _markedViews.Add(view);
    }
}
