using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard.Battle.Mulligan;
using Wizard.Battle.Phase;
using Wizard.Battle.Touch;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;

/// <summary>
/// Turns the user's touches into moves. One touch processor runs at a time; when it ends it may
/// hand over to the next. With none running, a touch on a card starts the processor for it: a
/// card in hand is picked up to play, a follower on the field to attack, the leader to show its
/// state.
/// </summary>
public class TouchControl
{
    protected readonly BattleManagerBase _battleMgr;
    protected readonly BattleCamera _battleCamera;
    protected readonly BackGroundBase _backGround;
    private readonly Prediction _prediction;
    private ITouchProcessor _touchProcessor;
    private bool _isEnableTouch = true;
    private MulliganOperateControl _mulliganOperateControl;
    private PlayerMulliganCtrl _mulliganCtrl;

    /// <summary>The touch is given up (a turn end or the battle's end came first).</summary>
    public bool IsTouchCancel { get; set; }
    /// <summary>The running processor must stop at once.</summary>
    public bool IsForceEnd { get; set; }
    /// <summary>The connection is down: touches wait.</summary>
    public bool IsDisconnect { get; set; }
    /// <summary>The card whose warning stays shown.</summary>
    public static BattleCardBase KeepAlertCard { get; set; }

    public event Action OnEvolveFocus;
    public event Action OnEvolveUnfocus;
    public event Func<VfxBase> OnAfterEvolveDragSelect;
    public event Action OnStartEvolveSkillTargetSelect;

    public TouchControl(BattleManagerBase battleMgr, BattleCamera battleCamera, BackGroundBase backGround)
    {
        _battleMgr = battleMgr;
        _battleCamera = battleCamera;
        _backGround = backGround;
        _prediction = new Prediction(battleMgr);
    }

    public bool HasTouchProcessor { get { return _touchProcessor != null; } }

    public Prediction GetPrediction()
    {
        return _prediction;
    }

    public void SetEnableTouch()
    {
        _isEnableTouch = true;
    }

    public void SetDisableTouch()
    {
        _isEnableTouch = false;
    }

    /// <summary>Starts a processor now, in place of the one running.</summary>
    public void RegisterTouchProcessor(ITouchProcessor processor)
    {
        _touchProcessor = processor;
        IsTouchCancel = false;
        IsForceEnd = false;
        _battleMgr.VfxMgr.RegisterImmediateVfx(processor.Start());
    }

    /// <summary>Runs the current processor, or starts one for a fresh touch.</summary>
    public virtual void Update(float dt)
    {
        var camera = _battleCamera != null ? _battleCamera.Camera : null;
        if (_battleMgr.GetCurrentPhase() is MulliganPhase)
        {
            UpdateMulligan(camera);
            return;
        }
        if (_touchProcessor != null)
        {
            _battleMgr.VfxMgr.RegisterImmediateVfx(_touchProcessor.Update(dt, camera));
            if (_touchProcessor.CheckIsEnd() || IsForceEnd)
            {
                var next = _touchProcessor.End();
                _touchProcessor = null;
                IsForceEnd = false;
                _battleMgr.VfxMgr.RegisterImmediateVfx(next.Vfx);
                if (next.Value != null)
                {
                    RegisterTouchProcessor(next.Value);
                }
            }
            return;
        }
        if (!_isEnableTouch || IsDisconnect || _battleMgr.IsBattleEnd || camera == null)
        {
            return;
        }
        var inputMgr = GameMgr.GetIns().GetInputMgr();
        if (!inputMgr.IsDown())
        {
            return;
        }
        var processor = CreateTouchProcessor(FindTouchedCard(camera), inputMgr);
        if (processor != null)
        {
            RegisterTouchProcessor(processor);
        }
    }

    /// <summary>During the mulligan the touches pick the cards to put back.</summary>
    private void UpdateMulligan(Camera camera)
    {
        var mulliganCtrl = _battleMgr.MulliganMgr != null ? _battleMgr.MulliganMgr.PlayerMlgCtrl : null;
        if (mulliganCtrl == null || !_isEnableTouch)
        {
            return;
        }
        if (_mulliganCtrl != mulliganCtrl)
        {
            _mulliganCtrl = mulliganCtrl;
            _mulliganOperateControl = CreateMulliganOperateControl(mulliganCtrl);
        }
        _battleMgr.VfxMgr.RegisterImmediateVfx(_mulliganOperateControl.Update(camera));
    }

    protected virtual MulliganOperateControl CreateMulliganOperateControl(PlayerMulliganCtrl mulliganCtrl)
    {
        return new MulliganOperateControl(mulliganCtrl);
    }

    /// <summary>The processor for a touch on the given card; none for a touch on nothing.</summary>
    protected virtual ITouchProcessor CreateTouchProcessor(BattleCardBase card, InputMgr inputMgr)
    {
        if (card == null)
        {
            return null;
        }
        var player = _battleMgr.BattlePlayer;
        if (card.IsClass)
        {
            return new ClassBuffTouchProcessor(_battleMgr, card, inputMgr);
        }
        if (card.IsPlayer && card.IsInHand)
        {
            return new SelectCardProcessor(_battleMgr, card, inputMgr, true);
        }
        if (card.IsPlayer && card.IsInplay && CanInPlayCardBeDragged(card, player))
        {
            return new AttackTargetSelectTouchProcessor(_battleMgr, card, inputMgr, _prediction);
        }
        return new DetailPanelTouchProcessor(_battleMgr, card, inputMgr, _prediction, CreateEvolutionSimpleProcessor(card));
    }

    private BattleCardBase FindTouchedCard(Camera camera)
    {
        var player = _battleMgr.BattlePlayer;
        var enemy = _battleMgr.BattleEnemy;
        var cards = player.HandCardList.Concat(player.ClassAndInPlayCardList).Concat(enemy.ClassAndInPlayCardList).ToList();
        var touched = FindTouchPositionObject(cards.Select(c => c.BattleCardView.GameObject).Where(o => o != null), camera);
        return touched == null ? null : cards.FirstOrDefault(c => c.BattleCardView.GameObject == touched);
    }

    /// <summary>
    /// The object under the touch: the nearest whose collider the ray from the camera through
    /// the touch hits.
    /// </summary>
    public static GameObject FindTouchPositionObject(IEnumerable<GameObject> targets, Camera camera)
    {
        if (targets == null || camera == null)
        {
            return null;
        }
        var ray = camera.ScreenPointToRay(Input.mousePosition);
        GameObject nearest = null;
        float nearestDistance = float.MaxValue;
        foreach (var target in targets)
        {
            if (target == null || !target.activeInHierarchy)
            {
                continue;
            }
            var collider = target.GetComponentInChildren<Collider>();
            RaycastHit hit;
            if (collider != null && collider.Raycast(ray, out hit, float.MaxValue) && hit.distance < nearestDistance)
            {
                nearest = target;
                nearestDistance = hit.distance;
            }
        }
        return nearest;
    }

    /// <summary>A follower on the field may be dragged to attack when it may attack now.</summary>
    public static bool CanInPlayCardBeDragged(BattleCardBase card, BattlePlayerBase battlePlayer)
    {
        return card.SelfBattlePlayer == battlePlayer && battlePlayer.IsSelfTurn && card.Attackable && card.AreCanAttackConditionsFulfilled && !battlePlayer.BattleMgr.IsStopOperate;
    }

    /// <summary>Whether letting go now would play the card being dragged from hand.</summary>
    public bool WillPlayCardFromHand(bool checkDragDistance)
    {
        return !checkDragDistance || GameMgr.GetIns().GetInputMgr().IsOverDragDistanceInPlay();
    }

    public SetCardProcessor CreateSetCardProcessor(BattleCardBase card)
    {
        return new SetCardProcessor(_battleMgr, card, card.GetSelectTypeSkill(), _prediction, CreateSkillTargetSelectTouchProcessor);
    }

    public EvolutionSimpleProcessor CreateEvolutionSimpleProcessor(BattleCardBase card)
    {
        return new EvolutionSimpleProcessor(_battleMgr, card, GameMgr.GetIns().GetInputMgr(), card.GetSelectTypeSkill(true), CreateSkillTargetSelectTouchProcessor, () =>
        {
            OnStartEvolveSkillTargetSelect?.Invoke();
            return NullVfx.GetInstance();
        });
    }

    protected virtual SkillTargetSelectTouchProcessor CreateSkillTargetSelectTouchProcessor(BattleCardBase actCard, List<BattleCardBase> selectedCards, List<SkillBase> selectSkills, bool isEvolve)
    {
        return SkillTargetSelectTouchProcessor.Create(_battleMgr, actCard, selectSkills, _prediction, selectedCards, isEvolve);
    }

    public void EvolveFocus()
    {
        OnEvolveFocus?.Invoke();
    }

    public void EvolveUnfocus()
    {
        OnEvolveUnfocus?.Invoke();
    }

    /// <summary>An evolve drag has chosen its card: its listeners' effects (a tutorial's next step).</summary>
    public VfxBase AfterEvolveDragSelect()
    {
        return OnAfterEvolveDragSelect.GetAllFuncVfxResults();
    }

    /// <summary>Puts a card dragged from hand back in its place.</summary>
    public void StopMovingHandCard(BattleCardBase card)
    {
        card.SetOnMove(false);
        var handView = card.SelfBattlePlayer.BattleView.HandView;
        if (handView != null)
        {
            handView.UnhideCardFromView(card.BattleCardView);
        }
    }

    /// <summary>Shows the detail of a card being held in hand, on the left or the right.</summary>
    public void StartOpenHandDetail(BattleCardBase card, bool isRight)
    {
        var playerView = _battleMgr.BattlePlayer.PlayerBattleView;
        if (playerView != null)
        {
            playerView.SetDetailScreenPosition(isRight);
            playerView.ShowDetailPanel(_battleMgr, _battleMgr.OperateMgr, card, DetailPanelControl.ShowRequest.NORMAL);
        }
    }

    public void ResetDetail()
    {
        var playerView = _battleMgr.BattlePlayer.PlayerBattleView;
        if (playerView != null)
        {
            playerView.HideDetailPanel();
        }
        KeepAlertCard = null;
    }

    /// <summary>Drops the card the player was acting with and clears the predictions.</summary>
    public void SelectCancelActCard()
    {
        IsTouchCancel = true;
        _prediction.Clear();
    }
}
