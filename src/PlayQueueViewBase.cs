using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;

/// <summary>
/// Cards played while earlier ones are still resolving wait in a queue at the screen's corner;
/// each leaves the queue when its turn to resolve comes.
/// </summary>
public abstract class PlayQueueViewBase
{
    /// <summary>Seconds a card takes to move when played at once, as an accelerated card is.</summary>
    public const float ACCELERATE_REARRANGE_TIME = 0.2f;
    /// <summary>Seconds the queue takes to settle.</summary>
    public const float QUEUE_REARRANGE_TIME = 0.3f;
    /// <summary>Screen ratio the offsets are drawn for.</summary>
    private const float BASE_ASPECT_RATIO = 16f / 9f;

    protected readonly BattleCamera _battleCamera;
    private readonly List<IBattleCardView> _queue = new List<IBattleCardView>();

    protected PlayQueueViewBase(BattleCamera battleCamera)
    {
        _battleCamera = battleCamera;
    }

    protected PlayQueueViewBase()
    {
    }

    public abstract VfxBase AddCardToViewVfx(IBattleCardView playedCardView, bool forceCardIntoPlayQueue, bool isSelectTarget, bool isChoice);
    public abstract VfxBase InstantAddCardToViewVfx(IBattleCardView playedCardView, bool forceCardIntoPlayQueue, bool isChoice, bool isFocus);
    protected abstract BattlePlayerBase BattlePlayerBase { get; }
    protected abstract float RotationAmount { get; }
    protected abstract Vector3 ScreenTopCornerPosition { get; }
    protected abstract Vector3 ScreenBottomCornerPosition { get; }
    protected abstract Vector3 GetScreenTopCornerOffset(float aspectRatio);
    protected abstract Vector3 GetScreenBottomCornerOffset(float aspectRatio);

    public int QueueCount()
    {
        return _queue.Count;
    }

    public bool IsCardInQueue(IBattleCardView cardView)
    {
        return _queue.Contains(cardView);
    }

    /// <summary>A card is played at once when nothing waits before it and it is not forced to wait.</summary>
    protected virtual bool IsCardPlayedInstantly(bool forceCardIntoPlayQueue)
    {
        return !forceCardIntoPlayQueue && _queue.Count == 0;
    }

    /// <summary>Puts a card at the end of the queue and lays the queue out again.</summary>
    protected void AddCardToQueue(IBattleCardView cardView)
    {
        if (!_queue.Contains(cardView))
        {
            _queue.Add(cardView);
            cardView._hasCardEnteredPlayQueue = true;
        }
        RearrangeQueue();
    }

    public virtual void RemoveCardFromView(IBattleCardView cardViewToRemove, bool keepLayer = false)
    {
        if (_queue.Remove(cardViewToRemove))
        {
            cardViewToRemove.ResetPlayQueueFlags();
            RearrangeQueue();
        }
    }

    public virtual void ForceRemoveCardFromView(IBattleCardView cardViewToRemove)
    {
        _queue.Remove(cardViewToRemove);
        cardViewToRemove.ResetPlayQueueFlags();
    }

    public void ForceClearPlayQueue()
    {
        foreach (var cardView in _queue.ToList())
        {
            ForceRemoveCardFromView(cardView);
        }
    }

    /// <summary>Ends once the card has reached its place in the queue.</summary>
    protected VfxBase WaitUntilCardIsInQueueVfx(IBattleCardView cardView)
    {
        return InstantVfx.Create(() => cardView._isCardQueuedToBePlayed = true);
    }

    /// <summary>The flash a played card gives as it leaves the hand.</summary>
    protected void PlayPlayedCardEffect(IBattleCardView cardView)
    {
        cardView.HideHandCardInfo();
    }

    /// <summary>How much wider than the base ratio the screen is, from 0 (not wider) to 1.</summary>
    protected float CalculateAspectRatioMultiplier(float aspectRatio)
    {
        return Mathf.Clamp01((aspectRatio - BASE_ASPECT_RATIO) / BASE_ASPECT_RATIO);
    }

    /// <summary>How much narrower than the base ratio the screen is, from 0 (not narrower) to 1.</summary>
    protected float CalculateInverseAspectRatioMultiplier(float aspectRatio)
    {
        return Mathf.Clamp01((BASE_ASPECT_RATIO - aspectRatio) / BASE_ASPECT_RATIO);
    }

    /// <summary>Spreads the waiting cards from the top corner toward the bottom one.</summary>
    private void RearrangeQueue()
    {
        if (_battleCamera == null || _battleCamera.Camera == null)
        {
            return;
        }
        float aspectRatio = (float)Screen.width / Mathf.Max(1, Screen.height);
        var top = _battleCamera.Camera.ScreenToWorldPoint(ScreenTopCornerPosition + GetScreenTopCornerOffset(aspectRatio));
        var bottom = _battleCamera.Camera.ScreenToWorldPoint(ScreenBottomCornerPosition + GetScreenBottomCornerOffset(aspectRatio));
        for (int i = 0; i < _queue.Count; i++)
        {
            float t = _queue.Count == 1 ? 0f : (float)i / (_queue.Count - 1);
            iTween.MoveTo(_queue[i].GameObject, iTween.Hash("position", Vector3.Lerp(top, bottom, t), "time", QUEUE_REARRANGE_TIME, "easetype", iTween.EaseType.easeOutQuad));
        }
    }
}
