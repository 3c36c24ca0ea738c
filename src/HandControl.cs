using System.Collections.Generic;
using UnityEngine;
using Wizard;
using Wizard.Battle.View;

/// <summary>
/// Lays out a side's hand: where each card sits, turned and scaled, for the hand's state (normal,
/// focused to read, or pushed away).
/// </summary>
public abstract class HandControl
{
    public enum HandState
    {
        Normal,
        Focus,
        Unfocus,
    }

    public enum HandVisible
    {
        Visible,
        Invisible,
    }

    public enum ArrangeType
    {
        Fan,
        Flat,
    }

    protected readonly GameObject _gameObject;
    protected readonly BattleCamera _battleCamera;
    protected HandVisible _handVisible = HandVisible.Visible;
    protected HandState _handState = HandState.Normal;
    protected Vector3[] _cardPos = new Vector3[0];
    protected Vector3[] _cardRot = new Vector3[0];
    protected Vector3[] _cardScale = new Vector3[0];
    private HandTRSCalculatorBase _trsCalculator;

    protected HandControl(GameObject gameObject, BattleCamera battleCamera)
    {
        _gameObject = gameObject;
        _battleCamera = battleCamera;
        _trsCalculator = CreateHandCardTRSCalculator(PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.FIXEDUSE_COST_INFO) ? ArrangeType.Flat : ArrangeType.Fan);
    }

    public abstract Vector3 BaseHandPos { get; }
    protected abstract HandTRSCalculatorBase CreateHandCardTRSCalculator(ArrangeType type);
    public abstract void RearrangeHand(float time, List<IBattleCardView> battleCardViewList);
    public abstract void HideHand(float time, List<IBattleCardView> battleCardViewList);

    public Transform Transform { get { return _gameObject.transform; } }

    public bool IsVisibleHand()
    {
        return _handVisible == HandVisible.Visible;
    }

    public HandState GetHandState()
    {
        return _handState;
    }

    public void SetHandState(HandState state)
    {
        _handState = state;
    }

    /// <summary>Puts the hand's object at the side's hand position.</summary>
    public void SetHandPosition()
    {
        _gameObject.transform.localPosition = BaseHandPos;
    }

    /// <summary>Hangs a card's object under the hand.</summary>
    public void AttachCardView(IBattleCardView cardView)
    {
        cardView.GameObject.transform.SetParent(_gameObject.transform, true);
    }

    /// <summary>Works out every slot for a hand of the given size in the current state.</summary>
    protected void RecalculateTRS(int handCount)
    {
        _cardPos = new Vector3[handCount];
        _cardRot = new Vector3[handCount];
        _cardScale = new Vector3[handCount];
        for (int i = 0; i < handCount; i++)
        {
            _trsCalculator.CalcTRS(_handState, handCount, i, ref _cardPos[i], ref _cardRot[i], ref _cardScale[i]);
        }
    }

    public Vector3 GetHandCardPos(int index)
    {
        return index >= 0 && index < _cardPos.Length ? _cardPos[index] : BaseHandPos;
    }

    public Vector3 GetHandCardRot(int index)
    {
        return index >= 0 && index < _cardRot.Length ? _cardRot[index] : Vector3.zero;
    }
}
