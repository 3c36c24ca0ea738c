using System.Collections.Generic;
using UnityEngine;
using Wizard.Battle.View;

/// <summary>
/// Lays out a side's field: the cards in a row centred on the field, a fixed step apart.
/// </summary>
public class InPlayCardControl
{
    /// <summary>Distance between two cards on the field.</summary>
    public const float CARD_INTERVAL = 1.3f;
    /// <summary>Where cards wait that came when the field was full.</summary>
    private static readonly Vector3 OVERFLOW_POSITION_PLAYER = new Vector3(4.5f, -1.5f, 0f);
    private static readonly Vector3 OVERFLOW_POSITION_ENEMY = new Vector3(4.5f, 1.5f, 0f);

    private readonly GameObject _gameObject;

    public InPlayCardControl(GameObject gameObject)
    {
        _gameObject = gameObject;
    }

    public Transform Transform { get { return _gameObject != null ? _gameObject.transform : null; } }

    /// <summary>The place of the card at index in a row of count cards.</summary>
    public static Vector3 GetPosition(int index, int count)
    {
        float left = -(count - 1) * CARD_INTERVAL * 0.5f;
        return new Vector3(left + index * CARD_INTERVAL, 0f, 0f);
    }

    public static Vector3 GetOverflowPosition(int overflowIndex, bool isPlayer)
    {
        return (isPlayer ? OVERFLOW_POSITION_PLAYER : OVERFLOW_POSITION_ENEMY) + new Vector3(overflowIndex * CARD_INTERVAL, 0f, 0f);
    }

    /// <summary>Moves every card on the field to its place; at zero time they snap there.</summary>
    public void RearrangePlayerInplay(float time, List<IBattleCardView> battleCardViewList)
    {
        var targets = battleCardViewList.FindAll(c => !c.isHiddenFromInPlayView);
        for (int i = 0; i < targets.Count; i++)
        {
            var go = targets[i].GameObject;
            var position = GetPosition(i, targets.Count);
            if (time <= 0f)
            {
                go.transform.localPosition = position;
                continue;
            }
            iTween.MoveTo(go, iTween.Hash("position", position, "time", time, "islocal", true, "easetype", iTween.EaseType.easeOutQuad));
        }
    }
}
