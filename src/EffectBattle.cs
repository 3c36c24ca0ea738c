/*
 * Battle effect built on EffectIdx. When the engine type is SOLID and no Animation is assigned,
 * Start takes the first Animation found on this object or its children. The obsolete summon call
 * only records the given position and moves the effect there.
 */
using UnityEngine;
using Cute;


public class EffectBattle : EffectIdx
{
    [HideInInspector]
    public EffectMgr.EngineType engineType { get; set; }

    [HideInInspector]
    public EffectMgr.MoveType moveType = global::EffectMgr.MoveType.NONE;
    [HideInInspector]
    public CriAtomSource ECriAtomSource;

    private Vector3 FromPos;

    public Animation AnimationObj = null;

    private void Start()
    {
        if (engineType == EffectMgr.EngineType.SOLID && AnimationObj == null)
        {
            AnimationObj = gameObject.transform.GetComponentInChildren<Animation>();
        }
    }

    /// <summary>
    /// カード召喚時の処理
    /// </summary>
    [System.Obsolete]
    public void PlaySummon(BattleCardBase card, Vector3 p0)
    {
        // The card argument is ignored; only p0 is used.
        FromPos = p0;
        gameObject.transform.position = FromPos;
    }
}
