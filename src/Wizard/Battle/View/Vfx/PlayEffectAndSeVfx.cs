using System;
using UnityEngine;
using Wizard.Battle.View.Vfx;

// ReSharper disable once CheckNamespace

namespace Wizard.Battle.View.Vfx
{
    /// <summary>
    /// エフェクトとSEを再生するVFX
    /// </summary>
    public class PlayEffectAndSeVfx : PlayEffectVfx
    {
        /// <summary>
        /// 進行度
        /// </summary>
        public int NowStep { get; private set; }
        /// <summary>
        /// エフェクトを指定キャラ付きで再生するVFX
        /// </summary>
        /// <param name="getLoadedEffectObject">ロードしたエフェクト</param>
        /// <param name="baseTransform">基準となるキャラ</param>
        /// <param name="isFollow">キャラを追いかける</param>
        /// <param name="isFollowPosition">位置のみ追いかける</param>
        /// <param name="isFollowAll">位置と角度と大きさを追いかける</param>
        public PlayEffectAndSeVfx(Func<GameObject> getLoadedEffectObject, Transform baseTransform,
            bool isFollow = false, bool isFollowPosition = false, bool isFollowAll = false) : base(
            getLoadedEffectObject, baseTransform, isFollow, isFollowPosition, isFollowAll)
        {
        }

        /// <summary>
        /// エフェクトを指定位置で再生するVFX
        /// </summary>
        /// <param name="getLoadedEffectObject">ロードしたエフェクト</param>
        /// <param name="position">指定位置</param>
        /// <param name="isFollow">ワールド固定ならfalse、キャラを追いかけるならtrueを設定</param>
        /// <param name="isFollowPosition">位置のみ追いかける場合はtrue、falseだとワールド固定</param>
        public PlayEffectAndSeVfx(Func<GameObject> getLoadedEffectObject, Vector3 position,
            bool isFollow = false, bool isFollowPosition = false) : base(getLoadedEffectObject, position, isFollow,
            isFollowPosition)
        {
        }

        /// <summary>
        /// エフェクトを指定位置で再生するVFX
        /// </summary>
        /// <param name="getLoadedEffectObject">ロードしたエフェクト</param>
        /// <param name="getPosition">取得する位置</param>
        /// <param name="isFollow">ワールド固定ならfalse、キャラを追いかけるならtrueを設定</param>
        /// <param name="isFollowPosition">位置のみ追いかける場合はtrue、falseだとワールド固定</param>
        public PlayEffectAndSeVfx(Func<GameObject> getLoadedEffectObject, Func<Vector3> getPosition,
            bool isFollow = false, bool isFollowPosition = false) : base(getLoadedEffectObject, getPosition, isFollow,
            isFollowPosition)
        {
        }

        /// <summary>
        /// 演出の開始
        /// </summary>
        public override void Play()
        {
            // The base call creates _effectObject, so it has to run before the null check below.
            base.Play();

            // NowStep records how far Play got: 0 means no effect object, 1 means no CriAtomSource
            // on it, 2 means the sound was started.
            NowStep = 0;
            if (_effectObject == null)
            {
                return;
            }

            //SEを鳴らす部分
            var criSource = _effectObject.GetComponent<CriAtomSource>();

            // Reaching this step means the effect object exists. Sound is optional, so an effect
            // prefab without a CriAtomSource still plays silently.
            NowStep = 1;
            // ReSharper disable once MergeSequentialChecks
            if (criSource != null)
            {
                NowStep = 2;
                // The sound only plays if the loaded prefab carries its own CriAtomSource.
                criSource.Play();
            }
        }
    }
}
