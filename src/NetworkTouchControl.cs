using System.Linq;
using UnityEngine;
using Wizard;
using Wizard.Battle.Touch;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;

/// <summary>
/// Touches in a realtime battle: this side may only act while its connection holds and it is its
/// turn, and the card this side takes up is shown to the opponent. The watching kind narrows
/// what may be done further.
/// </summary>
public class NetworkTouchControl : TouchControl
{
    /// <summary>The card the last touch hit.</summary>
    protected BattleCardBase _hitCard;
    /// <summary>The card held down by the running touch.</summary>
    protected BattleCardBase _pressedCard;
    /// <summary>The card whose warning is shown.</summary>
    protected BattleCardBase _alertCard;
    protected InputMgr _inputMgr;

    public NetworkTouchControl(BattleManagerBase battleMgr, BattleCamera battleCamera, BackGroundBase backGround)
        : base(battleMgr, battleCamera, backGround)
    {
    }

    protected BattlePlayer BattlePlayer
    {
        get { return _battleMgr.BattlePlayer; }
    }

    protected BattleEnemy BattleEnemy
    {
        get { return _battleMgr.BattleEnemy; }
    }

    private bool IsOwnTurnAndConnected
    {
        get { return !IsDisconnect && BattlePlayer.IsSelfTurn && !_battleMgr.IsBattleEnd; }
    }

    protected virtual bool IsFeasibleAttack()
    {
        return IsOwnTurnAndConnected;
    }

    protected virtual bool IsFeasibleEmote()
    {
        return !IsDisconnect && !_battleMgr.IsBattleEnd;
    }

    protected virtual bool IsFeasiblePlayCard()
    {
        return IsOwnTurnAndConnected;
    }

    protected virtual bool IsFeasibleEvol()
    {
        return IsOwnTurnAndConnected;
    }

    /// <summary>A drag in progress (an attack arrow, a card taken up) is given up.</summary>
    protected virtual void StopDraggingArrow()
    {
        if (HasTouchProcessor)
        {
            IsForceEnd = true;
        }
    }

    protected virtual void HideAlert()
    {
        _alertCard = null;
        KeepAlertCard = null;
    }

    protected virtual bool IsShowingAlert()
    {
        return _alertCard != null;
    }

    /// <summary>Starts a processor now; its start already plays, so nothing is left to register.</summary>
    protected new VfxBase RegisterTouchProcessor(ITouchProcessor processor)
    {
        base.RegisterTouchProcessor(processor);
        return NullVfx.GetInstance();
    }

    /// <summary>The card a ray hit: the collider sits on a child of the card's object.</summary>
    protected virtual BattleCardBase GetHitCardFromRayCastHit(RaycastHit hit)
    {
        if (hit.collider == null || hit.collider.gameObject.transform.parent == null)
        {
            return null;
        }
        GameObject root = hit.collider.gameObject.transform.parent.gameObject;
        return BattlePlayer.FindCardFromGameObject(root) ?? BattleEnemy.FindCardFromGameObject(root);
    }

    /// <summary>What a touch on a card outside hand and field does; a player's battle does nothing.</summary>
    protected virtual void WatchChoiceDetail(BattleCardBase hitCard, ParallelVfxPlayer parallelVfx)
    {
    }

    public override void Update(float dt)
    {
        _inputMgr = GameMgr.GetIns().GetInputMgr();
        if (!BattlePlayer.IsSelfTurn && IsShowingAlert())
        {
            HideAlert();
        }
        if (IsDisconnect || _battleMgr.IsBattleEnd)
        {
            StopDraggingArrow();
        }
        Camera camera = _battleCamera != null ? _battleCamera.Camera : null;
        if (!HasTouchProcessor && camera != null && _inputMgr != null && _inputMgr.IsDown())
        {
            RaycastHit hit;
            if (Physics.Raycast(camera.ScreenPointToRay(Input.mousePosition), out hit))
            {
                BattleCardBase hitCard = GetHitCardFromRayCastHit(hit);
                if (hitCard != null)
                {
                    ParallelVfxPlayer parallelVfx = ParallelVfxPlayer.Create();
                    WatchChoiceDetail(hitCard, parallelVfx);
                    _battleMgr.VfxMgr.RegisterImmediateVfx(parallelVfx);
                }
            }
        }
        base.Update(dt);
    }

    /// <summary>What may be done with a card depends on the turn and the connection; the card taken up is sent.</summary>
    protected override ITouchProcessor CreateTouchProcessor(BattleCardBase card, InputMgr inputMgr)
    {
        _inputMgr = inputMgr;
        _pressedCard = card;
        if (card == null)
        {
            return null;
        }
        _hitCard = card;
        if (card.IsClass)
        {
            return card.IsPlayer && !IsFeasibleEmote() ? null : base.CreateTouchProcessor(card, inputMgr);
        }
        if (card.IsPlayer && card.IsInHand && !IsFeasiblePlayCard())
        {
            return new DetailPanelTouchProcessor(_battleMgr, card, inputMgr, GetPrediction(), null);
        }
        if (card.IsPlayer && card.IsInplay && CanInPlayCardBeDragged(card, BattlePlayer) && !IsFeasibleAttack())
        {
            return new DetailPanelTouchProcessor(_battleMgr, card, inputMgr, GetPrediction(), IsFeasibleEvol() ? CreateEvolutionSimpleProcessor(card) : null);
        }
        ITouchProcessor processor = base.CreateTouchProcessor(card, inputMgr);
        NetworkBattleManagerBase networkBattleMgr = _battleMgr as NetworkBattleManagerBase;
        if (processor != null && card.IsPlayer && networkBattleMgr != null && networkBattleMgr.NetworkSender != null && !GameMgr.GetIns().IsWatchBattle)
        {
            networkBattleMgr.NetworkSender.SendSelectObject(card.Index, true);
        }
        return processor;
    }
}
