/*
 * Keeps the ordered list of card views on one side's field and leaves their layout to subclasses
 * through RearrangeInplay. Adding or removing a card changes the list and then rearranges. The Vfx
 * variants wrap the same work in InstantVfx.Create instead of doing it at the call. Positions come
 * from InPlayCardControl, which takes a card's list index and the card count.
 */
using System.Collections.Generic;
using UnityEngine;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;

/// <summary>The cards on a side's field, left to right, and their layout.</summary>
public abstract class InPlayViewBase
{
    /// <summary>
    /// List order is the field order used for positions; the add methods check Contains, so a card
    /// appears at most once.
    /// </summary>
    protected readonly List<IBattleCardView> battleCardViewList = new List<IBattleCardView>();
    protected readonly InPlayCardControl inPlayCardControl;

    protected InPlayViewBase(GameObject gameObject)
    {
        inPlayCardControl = new InPlayCardControl(gameObject);
    }

    /// <summary>A field with no object of its own.</summary>
    protected InPlayViewBase() : this(null)
    {
    }

    protected abstract void RearrangeInplay(float rearrangeTime);

    public void AttachCardView(IBattleCardView cardView)
    {
        if (inPlayCardControl.Transform != null)
        {
            // Passing true keeps the card's world position while it is reparented, so a rearrange
            // can move it from where it already is.
            cardView.GameObject.transform.SetParent(inPlayCardControl.Transform, true);
        }
    }

    public void AddCardToView(IBattleCardView cardView, float rearrangeTime)
    {
        // Adding a card that is already on the field still triggers a rearrange.
        if (!battleCardViewList.Contains(cardView))
        {
            battleCardViewList.Add(cardView);
        }
        RearrangeInplay(rearrangeTime);
    }

    public void AddCardsToView(IEnumerable<IBattleCardView> cardViews, float rearrangeTime)
    {
        foreach (var cardView in cardViews)
        {
            if (!battleCardViewList.Contains(cardView))
            {
                battleCardViewList.Add(cardView);
            }
        }
        RearrangeInplay(rearrangeTime);
    }

    public virtual void RemoveCardFromView(IBattleCardView cardViewToRemove, float deckRearrangeTime)
    {
        // Rearranges only when the card was actually in the list.
        if (battleCardViewList.Remove(cardViewToRemove))
        {
            RearrangeInplay(deckRearrangeTime);
        }
    }

    public VfxBase CreateRemoveCardsFromViewVfx(IEnumerable<IBattleCardView> cardViews, float rearrangeTime)
    {
        // The sequence is copied now; the removal and the rearrange happen inside the InstantVfx
        // action, not at this call.
        var views = new List<IBattleCardView>(cardViews);
        return InstantVfx.Create(() =>
        {
            foreach (var view in views)
            {
                battleCardViewList.Remove(view);
            }
            RearrangeInplay(rearrangeTime);
        });
    }

    /// <summary>A card turned into another keeps its place on the field.</summary>
    public void Replacement(IBattleCardView original, IBattleCardView replacement)
    {
        int index = battleCardViewList.IndexOf(original);
        if (index >= 0)
        {
            // Swaps in place without a rearrange, so the new card takes the old card's index and
            // therefore its position.
            battleCardViewList[index] = replacement;
        }
    }

    public VfxBase OneTimeRearrangeInplay(float rearrangeTime)
    {
        return InstantVfx.Create(() => RearrangeInplay(rearrangeTime));
    }

    public int GetViewIndex(IBattleCardView cardView)
    {
        return battleCardViewList.IndexOf(cardView);
    }

    /// <summary>The place of the card on the field; with isAdding, as if it were just added.</summary>
    public Vector3 GetPositionInView(IBattleCardView cardView, bool isAdding = false)
    {
        int index = battleCardViewList.IndexOf(cardView);
        int count = battleCardViewList.Count;
        // A card that is not on the field is placed as one extra card at the end: with 3 cards it
        // gets index 3 of 4.
        if (index < 0)
        {
            index = count;
            count++;
        }
        else if (isAdding)
        {
            count = battleCardViewList.Count;
        }
        return InPlayCardControl.GetPosition(index, count);
    }

    public Vector3 GetPositionInView(int index)
    {
        // The index is not checked against the count.
        return InPlayCardControl.GetPosition(index, battleCardViewList.Count);
    }

    public Vector3 GetPositionInOverflowList(int overflowIndex, bool isPlayer)
    {
        return InPlayCardControl.GetOverflowPosition(overflowIndex, isPlayer);
    }
}
