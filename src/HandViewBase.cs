using System.Collections.Generic;
using UnityEngine;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;

/// <summary>
/// The cards a side holds, in hand order, and their layout through the side's HandControl.
/// </summary>
public abstract class HandViewBase
{
    /// <summary>Seconds a hand takes to settle after a change.</summary>
    public const float REARRANGE_TIME = 0.3f;
    /// <summary>Seconds a watched hand takes to settle.</summary>
    public const float WATCH_REARRANGE_TIME = 0.2f;

    protected readonly List<IBattleCardView> _battleCardViewList = new List<IBattleCardView>();
    protected readonly HandControl _handControl;

    protected HandViewBase(GameObject gameObject, BattleCamera battleCamera)
    {
        _handControl = CreateHandControl(gameObject, battleCamera);
    }

    /// <summary>A hand with no object of its own.</summary>
    protected HandViewBase() : this(new GameObject("Hand"), null)
    {
    }

    protected abstract HandControl CreateHandControl(GameObject handGameObject, BattleCamera battleCamera);
    protected abstract void RearrangeHand(float rearrangeTime);

    public HandControl GetHandControl()
    {
        return _handControl;
    }

    public HandControl HandControl { get { return _handControl; } }

    public virtual void AddCardToView(IBattleCardView cardViewToAdd, float deckRearrangeTime)
    {
        AddCardToViewWithoutRearrange(cardViewToAdd);
        RearrangeHand(deckRearrangeTime);
    }

    public virtual void AddCardToViewWithoutRearrange(IBattleCardView cardViewToAdd)
    {
        if (!_battleCardViewList.Contains(cardViewToAdd))
        {
            _battleCardViewList.Add(cardViewToAdd);
        }
    }

    public void AddCardsToView(IEnumerable<IBattleCardView> cardViews, float deckRearrangeTime)
    {
        foreach (var cardView in cardViews)
        {
            AddCardToViewWithoutRearrange(cardView);
        }
        RearrangeHand(deckRearrangeTime);
    }

    public virtual void RemoveCardFromView(IBattleCardView cardViewToRemove, float deckRearrangeTime)
    {
        RemoveCardFromViewWithoutRearrange(cardViewToRemove);
        RearrangeHand(deckRearrangeTime);
    }

    public virtual void RemoveCardFromViewWithoutRearrange(IBattleCardView cardViewToRemove)
    {
        _battleCardViewList.Remove(cardViewToRemove);
    }

    /// <summary>Takes a card out of the hand's layout but keeps it in the hand.</summary>
    public void HideCardFromView(IBattleCardView cardView)
    {
        cardView.isHiddenFromHandView = true;
        RearrangeHand(REARRANGE_TIME);
    }

    /// <summary>Puts a card back into the hand's layout; it moves there in rearrangeTime.</summary>
    public void UnhideCardFromView(IBattleCardView cardView, float rearrangeTime = REARRANGE_TIME)
    {
        cardView.isHiddenFromHandView = false;
        RearrangeHand(rearrangeTime);
    }

    /// <summary>Lays the hand out again in its focused state.</summary>
    public VfxBase FocusRearrangeHandHand()
    {
        return HandFocus();
    }

    /// <summary>Hides the faces of the given cards, as the opponent's hand must not show them.</summary>
    public static VfxBase CreateHideCardMeshesVfx(IEnumerable<BattleCardBase> cards)
    {
        var targets = new List<BattleCardBase>(cards);
        return InstantVfx.Create(() =>
        {
            foreach (var card in targets)
            {
                var template = card.BattleCardView.CardTemplate;
                if (template != null && template.CardNormalTemp != null)
                {
                    template.CardNormalTemp.gameObject.SetActive(false);
                }
            }
        });
    }

    public virtual VfxBase HandFocus()
    {
        return InstantVfx.Create(() =>
        {
            _handControl.SetHandState(HandControl.HandState.Focus);
            RearrangeHand(REARRANGE_TIME);
        });
    }

    public virtual VfxBase HandUnfocus()
    {
        return InstantVfx.Create(() =>
        {
            _handControl.SetHandState(HandControl.HandState.Normal);
            RearrangeHand(REARRANGE_TIME);
        });
    }

    public virtual VfxBase ShuffleHand()
    {
        return NullVfx.GetInstance();
    }

    public virtual VfxBase AsyncTouchCard(GameObject card)
    {
        return NullVfx.GetInstance();
    }
}
