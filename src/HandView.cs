/*
 * Builds the hand views for the player, the opponent and a case with no hand, each turning hand
 * changes into VFX steps that the caller plays. Each subclass supplies its own HandControl and
 * passes its card view list to it for layout. When the hand is focused or unfocused, the player
 * view also slides the EP panel and life icon, choosing target positions from a layout preference.
 * The opponent view can shuffle its card order. For an admin watching, it also updates frame
 * effect sorting order after each focus change.
 */
using System.Linq;
using UnityEngine;

using Cute;
using Wizard;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;

using Random = UnityEngine.Random;
using Action = System.Action;

public class PlayerHandView : HandViewBase
{
    /// <summary>
    /// Values index the zoom position arrays (Fan is 0, Flat is 1), so the member order must match
    /// those arrays.
    /// </summary>
    public enum LeaderUILayout
    {
        Fan,
        Flat
    };

    private static readonly Vector3 EP_PANEL_REGULAR_POSITION = Global.EP_PANEL_POSITION_PLAYER;
    /// <summary>
    /// Focused EP panel positions, one per LeaderUILayout value; Flat (index 1) moves the panel to
    /// y 47 instead of 28.7.
    /// </summary>
    private static readonly Vector3[] EP_PANEL_ZOOM_POSITION = new Vector3[]
    {
        new Vector3(-229.0f, 28.7f, 0.0f),
        new Vector3(-229.0f, 47.0f, 0.0f)
    };

    private static readonly Vector3 LIFE_ICON_REGULAR_POSITION = new Vector3(2.0f, 1.7f, 0.0f);
    /// <summary>
    /// Focused life icon positions, indexed like EP_PANEL_ZOOM_POSITION: y 2.2 for Fan, 2.28 for
    /// Flat.
    /// </summary>
    private static readonly Vector3[] LIFE_ICON_ZOOM_POSITION = new Vector3[]
    {
        new Vector3(2.0f, 2.2f, 0.0f),
        new Vector3(2.0f, 2.28f, 0.0f)
    };


    private readonly GameObject _epPanel;
    private readonly IBattleCardView _classBattleCardView;
    private readonly BattleManagerBase _battleMgr;

    private GameObject _lifeIconRoot;
    /// <summary>
    /// Resolved lazily as the grandparent of the class card's life label, then cached; Unity's null
    /// check also resolves it again if the cached object has been destroyed.
    /// </summary>
    private GameObject LifeIconRoot
    {
        get
        {
            if(_lifeIconRoot == null)
            {
                _lifeIconRoot = _classBattleCardView.CardTemplate.LifeLabelTemp.transform.parent.parent.gameObject;
            }
            return _lifeIconRoot;
        }
    }


    public PlayerHandView(GameObject gameObject, GameObject epPanel, IBattleCardView classBattleCardView, BattleManagerBase battleMgr, BattleCamera battleCamera)
        : base(gameObject, battleCamera)
    {
        _epPanel = epPanel;
        _classBattleCardView = classBattleCardView;
        _battleMgr = battleMgr;
    }


    protected override void RearrangeHand(float rearrangeTime)
    {
        // During battle recovery or watch recovery the hand snaps into place instead of animating.
        if(BattleManagerBase.GetIns().IsRecovery || OCFastCompetitionManager.GetInstance().IsWatchRecovery)
        {
            rearrangeTime = 0.0f;
        }

        _handControl.RearrangeHand(rearrangeTime, _battleCardViewList);
    }

    public override VfxBase HandUnfocus()
    {
        var handUnfocus = base.HandUnfocus();
        // Sends the EP panel and life icon back to their regular spots, running in parallel with
        // the base unfocus.
        var shiftLeaderUI = ShiftLeaderUIVfx(EP_PANEL_REGULAR_POSITION, LIFE_ICON_REGULAR_POSITION);

        return ParallelVfxPlayer.Create(handUnfocus, shiftLeaderUI);
    }

    public override VfxBase HandFocus()
    {
        // The FIXEDUSE_COST_INFO preference selects Flat, otherwise Fan. For example, with it set,
        // index 1 gives EP (-229, 47, 0) and life icon (2, 2.28, 0).
        var leaderUILayout = PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.FIXEDUSE_COST_INFO) ?
            LeaderUILayout.Flat : LeaderUILayout.Fan;

        var handFocus = base.HandFocus();
        var shiftLeaderUI = ShiftLeaderUIVfx(EP_PANEL_ZOOM_POSITION[(int)leaderUILayout],
            LIFE_ICON_ZOOM_POSITION[(int)leaderUILayout]);
            
        return ParallelVfxPlayer.Create(handFocus, shiftLeaderUI);
    }

    private VfxBase ShiftLeaderUIVfx(Vector3 epPanelPosition, Vector3 lifeIconPosition)
    {
        // Once the battle has ended, the leader UI stays where it is.
        if(_battleMgr.IsBattleEnd)
        {
            return NullVfx.GetInstance();
        }

        // The tweens start only when the returned VFX is played. Both objects move in local space
        // over REARRANGE_TIME with the same easing, so they arrive together.
        return InstantVfx.Create(() =>
            {
                iTween.MoveTo(_epPanel, iTween.Hash(
                    "position", epPanelPosition,
                    "time", REARRANGE_TIME,
                    "islocal", true,
                    "easetype", iTween.EaseType.easeOutQuad));
                iTween.MoveTo(LifeIconRoot, iTween.Hash(
                    "position", lifeIconPosition,
                    "time", REARRANGE_TIME,
                    "islocal", true,
                    "easetype", iTween.EaseType.easeOutQuad));
            });
    }


    /// <summary>
    /// Runs its steps in order: first the hand is rearranged over WATCH_REARRANGE_TIME. Finally the
    /// touched card is lifted 50 local units above the y it has when that step runs.
    /// </summary>
    public override VfxBase AsyncTouchCard(GameObject card)
    {
        var handVfx = SequentialVfxPlayer.Create();
        handVfx.Register<InstantVfx>(InstantVfx.Create(() =>
            {
                RearrangeHand(WATCH_REARRANGE_TIME);
            }));
        handVfx.Register<InstantVfx>(InstantVfx.Create(() =>
            {
                WaitVfx.Create(WATCH_REARRANGE_TIME);
            }));
        handVfx.Register<InstantVfx>(InstantVfx.Create(() =>
            {
                iTween.MoveTo(card, iTween.Hash(
                    "y", (card.transform.localPosition.y + 50.0f),
                    "time", WATCH_REARRANGE_TIME,
                    "islocal", true,
                    "easetype", iTween.EaseType.easeInOutQuad));
            }));
        return handVfx;
    }

    protected override HandControl CreateHandControl(GameObject handGameObject, BattleCamera battleCamera)
    {
        // Supplies the player-side HandControl that RearrangeHand drives.
        return new HandControlPlayer(handGameObject, battleCamera);
    }
}


public class EnemyHandView : HandViewBase
{
    public EnemyHandView(GameObject gameObject, BattleCamera battleCamera)
        : base(gameObject, battleCamera)
    {
    }


    protected override void RearrangeHand(float rearrangeTime)
    {
        _handControl.RearrangeHand(rearrangeTime, _battleCardViewList);
    }

    public override VfxBase ShuffleHand()
    {
        // In admin mode no shuffle happens at all.
        if(GameMgr.GetIns().IsAdmin)
        {
            return NullVfx.GetInstance();
        }

        return InstantVfx.Create(() =>
            {
                // Name labels are hidden before reordering, except when an admin is watching.
                if(!GameMgr.GetIns().IsAdminWatch)
                {
                    foreach(var each in _battleCardViewList)
                    {
                        each.CardTemplate.HideNameLabel();
                    }
                }

                // Shuffles the list in place, then lays the cards out with zero time so their
                // positions follow the new order at once.
                _battleCardViewList.FisherYatesShuffle();
                
                RearrangeHand(0.0f);
            });
    }

    public override VfxBase HandFocus()
    {
        var handFocus = base.HandFocus();
        var setSortingOrder = InstantVfx.Create(() =>
            {
                SetEffectSortingOrderByHandState();
            });
        
        // The sorting order is set only after the base focus VFX, so it reads the hand state at
        // that point.
        return SequentialVfxPlayer.Create(handFocus, setSortingOrder);
    }
    
    public override VfxBase HandUnfocus()
    {
        var handUnfocus = base.HandUnfocus();
        var setSortingOrder = InstantVfx.Create(() =>
            {
                SetEffectSortingOrderByHandState();
            });
        
        return SequentialVfxPlayer.Create(handUnfocus, setSortingOrder);
    }

    /// <summary>
    /// Normal maps to order 0 and Focus to 1; any other hand state leaves the order unchanged.
    /// </summary>
    public void SetEffectSortingOrderByHandState()
    {
        var hand = _handControl.GetHandState();
        switch(hand)
        {
            case HandControl.HandState.Normal:
                ChangeEffectSortingOrder(0);
                break;
            case HandControl.HandState.Focus:
                ChangeEffectSortingOrder(1);
                break;
        }
    }

    private void ChangeEffectSortingOrder(int order)
    {
        // Acts only when an admin is watching. It walks the enemy hand card list held by the
        // battle manager, not this view's list, and sets every frame effect renderer to the given
        // order. An exception on one card skips that card's remaining renderers and moves on to
        // the next card.
        if(GameMgr.GetIns().IsAdminWatch)
        {
            foreach(var each in BattleManagerBase.GetIns().BattleEnemy.HandCardList)
            {
                try
                {
                    for(var i=0; i<each.BattleCardView.CardTemplate.FrameEffectHandRenderer.Count(); i++)
                    {
                        each.BattleCardView.CardTemplate.FrameEffectHandRenderer[i].sortingOrder = order;
                    }
                }
                catch
                {
                    
                }
            }
        }
    }
    
    /// <summary>
    /// Same steps as the player version, but the touched card is lowered by 50 local units instead
    /// of raised.
    /// </summary>
    public override VfxBase AsyncTouchCard(GameObject card)
    {
        var handVfx = SequentialVfxPlayer.Create();
        handVfx.Register<InstantVfx>(InstantVfx.Create(() =>
            {
                RearrangeHand(WATCH_REARRANGE_TIME);
            }));
        handVfx.Register<InstantVfx>(InstantVfx.Create(() =>
            {
                WaitVfx.Create(WATCH_REARRANGE_TIME);
            }));
        handVfx.Register<InstantVfx>(InstantVfx.Create(() =>
            {
                iTween.MoveTo(card, iTween.Hash(
                    "y", (card.transform.localPosition.y - 50.0f),
                    "time", WATCH_REARRANGE_TIME,
                    "islocal", true,
                    "easetype", iTween.EaseType.easeInOutQuad));
            }));
        return handVfx;
    }

    protected override HandControl CreateHandControl(GameObject handGameObject, BattleCamera battleCamera)
    {
        return new HandControlEnemy(handGameObject, battleCamera);
    }
}


/// <summary>
/// Ignores card additions and removals, does no rearranging, and returns NullVfx for focus changes.
/// </summary>
public class NullHandView : HandViewBase
{
    protected override void RearrangeHand(float rearrangeTime)
    {
    }

    public override void AddCardToView(IBattleCardView cardViewToAdd, float deckRearrangeTime)
    {
    }

    public override void AddCardToViewWithoutRearrange(IBattleCardView cardViewToAdd)
    {
    }

    public override void RemoveCardFromView(IBattleCardView cardViewToRemove, float deckRearrangeTime)
    {
    }

    public override void RemoveCardFromViewWithoutRearrange(IBattleCardView cardViewToRemove)
    {
    }

    public override VfxBase HandUnfocus()
    {
        return NullVfx.GetInstance();
    }

    public override VfxBase HandFocus()
    {
        return NullVfx.GetInstance();
    }

    protected override HandControl CreateHandControl(GameObject handGameObject, BattleCamera battleCamera)
    {
        // Returns a player-side HandControl even though this view lays nothing out.
        return new HandControlPlayer(handGameObject, battleCamera);
    }
}
