/*
 * Declares the surface that restores a battle that was cut off. The setup values (who went first,
 * seed, background, music, record time, seed index) are read before the battle starts. The calls
 * then run in order: Setup, RecoveryBeforeMulligan, RecoveryMulligan, Recovery and UpdateRecovery,
 * with events marking the start, the end of the data restore and the end. NullRecoveryManager
 * fills every slot with a fixed value or a no-op.
 */
using System;
using System.Collections;
using UnityEngine;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Recovery
{
    /// <summary>
    /// Rebuilds a battle that was cut off: its setup (who went first, the seed, the field), the
    /// mulligan, then the recorded operations one by one.
    /// </summary>
    public interface IRecoveryManager
    {
        event Action OnStartRecovery;
        event Action OnEndDataRecovery;
        event Action OnEndRecovery;

        /// <summary>
        /// Nullable so that "no recorded order" can be told apart from either side going first; the
        /// null manager returns null.
        /// </summary>
        bool? DidPlayerGoFirst { get; }
        int RandomSeed { get; }
        bool HasMulliganInfo { get; }
        int BackGroundId { get; }
        string BgmId { get; }
        long RecordTime { get; }
        int IdxChangeSeed { get; }

        void Setup(DisplayDeckListParamData displayDeckListParamData);
        void RecoveryBeforeMulligan();
        VfxBase RecoveryMulligan(BattlePlayer battlePlayer, BattleEnemy battleEnemy);
        string RecoveryPopSkillTargetCardName();
        /// <summary>
        /// Takes a function that starts a coroutine, so the implementation can run coroutine work
        /// through the caller rather than through a MonoBehaviour of its own.
        /// </summary>
        VfxBase Recovery(BattlePlayer battlePlayer, BattleEnemy battleEnemy, Func<IEnumerator, Coroutine> startCoroutine);
        VfxBase UpdateRecovery();
    }

    /// <summary>A battle that is not being rebuilt: nothing to restore, and the setup is the battle's own.</summary>
    public class NullRecoveryManager : IRecoveryManager
    {
        /// <summary>
        /// Empty add and remove accessors drop every handler, so these events never fire and
        /// subscribing holds no reference.
        /// </summary>
        public event Action OnStartRecovery { add { } remove { } }
        public event Action OnEndDataRecovery { add { } remove { } }
        public event Action OnEndRecovery { add { } remove { } }

        /// <summary>
        /// Fixed values for a battle with nothing restored: null for who went first, zero for the
        /// seed and record time, -1 for the background and the seed index, and "NONE" for the
        /// music.
        /// </summary>
        public bool? DidPlayerGoFirst { get { return null; } }
        public int RandomSeed { get { return 0; } }
        public bool HasMulliganInfo { get { return false; } }
        public int BackGroundId { get { return -1; } }
        public string BgmId { get { return "NONE"; } }
        public long RecordTime { get { return 0; } }
        public int IdxChangeSeed { get { return -1; } }

        public void Setup(DisplayDeckListParamData displayDeckListParamData)
        {
        }

        public void RecoveryBeforeMulligan()
        {
        }

        public VfxBase RecoveryMulligan(BattlePlayer battlePlayer, BattleEnemy battleEnemy)
        {
            // Every effect-returning method hands back the shared NullVfx instance, so callers can
            // treat the result like any other effect.
            return NullVfx.GetInstance();
        }

        public string RecoveryPopSkillTargetCardName()
        {
            return "";
        }

        public VfxBase Recovery(BattlePlayer battlePlayer, BattleEnemy battleEnemy, Func<IEnumerator, Coroutine> startCoroutine)
        {
            return NullVfx.GetInstance();
        }

        public VfxBase UpdateRecovery()
        {
            return NullVfx.GetInstance();
        }
    }
}
