/*
 * Builds an effect-with-sound VFX from a load step and a play step that share the loaded
 * GameObject through a captured local. Every constructor funnels into one of two Setup overloads.
 * The Func overload computes the position through a delegate, and the Transform overload hands the
 * play step the transform itself with isFollowAll. Setup registers a WaitLoadEffectAndSetSeVfx on
 * the loading queue and, on the main queue, a parallel pair of PlayEffectAndSeVfx and a WaitVfx.
 * While BattleManagerBase reports IsRecovery, only LoadFileName is set and nothing is registered.
 */
using System;
using UnityEngine;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.View.Vfx
{
    /// <summary>
    /// 同期と非同期のVFXを組み合わせてエフェクトを再生する
    /// </summary>
    public class LoadAndPlayEffectVfx : VfxWithLoadingSequential
    {
        /// <summary>
        /// 読み込むファイル名
        /// </summary>
        public string LoadFileName { get; private set; }
        /// <summary>
        /// エフェクトを読み込み、効果音を設定する
        /// </summary>
        public WaitLoadEffectAndSetSeVfx WaitLoadEffectAndSetSeVfxData { get; private set; }
        /// <summary>
        /// エフェクトを再生し、効果音を再生する
        /// </summary>
        public PlayEffectAndSeVfx PlayEffectAndSeVfxData { get; private set; }

        /// <summary>
        /// 再生するエフェクトをキャラに追従させたい場合はこのコンストラクタを使用する
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="criSeName"></param>
        /// <param name="baseTransform">基準となるキャラクター</param>
        /// <param name="waitTime"></param>
        public LoadAndPlayEffectVfx(string fileName, string criSeName, Transform baseTransform, float waitTime = 0f)
        {
            // The lambda reads baseTransform.position each time it is invoked, so the position
            // comes from whenever the play step calls it, not from construction; the effect is not
            // told to follow the transform.
            Setup(fileName, criSeName, () => baseTransform.position, waitTime);
        }
        /// <summary>
        /// 再生するエフェクトをキャラに追従させたい場合はこのコンストラクタを使用する
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="criSeName"></param>
        /// <param name="baseTransform">基準となるキャラクター</param>
        /// <param name="waitTime"></param>
        /// <param name="isFollowAll">位置と角度と大きさを追いかける</param>
        public LoadAndPlayEffectVfx(string fileName, string criSeName, Transform baseTransform, float waitTime,
            bool isFollowAll)
        {
            // Unlike the other Transform constructor, this passes the Transform itself so the play
            // step can track position, rotation and scale when isFollowAll is true.
            Setup(fileName, criSeName, baseTransform, waitTime, isFollowAll);
        }

        /// <summary>
        /// エフェクト座標が固定の場合はこのコンストラクタを使用する
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="criSeName"></param>
        /// <param name="position">エフェクトを再生する座標</param>
        /// <param name="waitTime"></param>
        public LoadAndPlayEffectVfx(string fileName, string criSeName, Vector3 position, float waitTime = 0f)
        {
            // Vector3 is a struct, so the lambda returns the position as it was passed in, and
            // later changes by the caller have no effect.
            Setup(fileName, criSeName, () => position, waitTime);
        }

        /// <summary>
        /// エフェクトを再生するゲーム内の座標をFuncで取得する
        /// 主にターンバナーの文字を飛ばすときなどに使う
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="criSeName"></param>
        /// <param name="getPosition"></param>
        /// <param name="waitTime"></param>
        public LoadAndPlayEffectVfx(string fileName, string criSeName, Func<Vector3> getPosition, float waitTime)
        {
            Setup(fileName, criSeName, getPosition, waitTime);
        }

        private void Setup(string fileName, string criSeName, Func<Vector3> getPosition, float waitTime)
        {
            // Set before the recovery check, so LoadFileName is filled even when nothing is
            // loaded; it is the file name and SE name joined by one space.
            LoadFileName = fileName + " " + criSeName;
            
            // OCFastで使える孤立リソースがなくなったため、Loadをキャンセルする。
            // 念のためリプレイデータから復帰している際は除外する。
            if (BattleManagerBase.GetIns().IsRecovery)
            {
                // In recovery both VFX properties stay null and no step is registered, so callers
                // reading WaitLoadEffectAndSetSeVfxData or PlayEffectAndSeVfxData must allow for
                // null.
                return;
            }

            //プレハブ読み込みVFX（内部の処理がロード終了までキューに溜まるタイプのＶＦＸ）
            GameObject effectGameObject = null;
            // The callback writes effectGameObject and the play step's getter reads the same
            // captured local; this is how the object loaded on the loading queue reaches the main
            // queue. If the callback has not run when the getter is called, it returns null.
            WaitLoadEffectAndSetSeVfxData = new WaitLoadEffectAndSetSeVfx(fileName, criSeName,
                (e) => { effectGameObject = e; });
            RegisterToLoadingVfx(WaitLoadEffectAndSetSeVfxData);

            //指定時間待ちVFX
            PlayEffectAndSeVfxData = new PlayEffectAndSeVfx(() => effectGameObject, getPosition);
            
            //上２つのVFXを並列処理
            RegisterToMainVfx(ParallelVfxPlayer.Create(PlayEffectAndSeVfxData, WaitVfx.Create(waitTime)));
        }

        /// <summary>
        /// Same flow as the Func overload, but the play step gets the Transform with isFollow and
        /// isFollowPosition fixed to false and only isFollowAll passed through.
        /// </summary>
        private void Setup(string fileName, string criSeName, Transform transform, float waitTime, bool isFollowAll)
        {
            LoadFileName = fileName + " " + criSeName;
            
            // OCFastで使える孤立リソースがなくなったため、Loadをキャンセルする。
            // 念のためリプレイデータから復帰している際は除外する。
            if (BattleManagerBase.GetIns().IsRecovery)
            {
                return;
            }

            //プレハブ読み込みVFX（内部の処理がロード終了までキューに溜まるタイプのＶＦＸ）
            GameObject effectGameObject = null;
            WaitLoadEffectAndSetSeVfxData = new WaitLoadEffectAndSetSeVfx(fileName, criSeName,
                (e) => { effectGameObject = e; });
            RegisterToLoadingVfx(WaitLoadEffectAndSetSeVfxData);

            //指定時間待ちVFX
            PlayEffectAndSeVfxData = new PlayEffectAndSeVfx(() => effectGameObject, transform, false, false, isFollowAll);
            
            //上２つのVFXを並列処理
            RegisterToMainVfx(ParallelVfxPlayer.Create(PlayEffectAndSeVfxData, WaitVfx.Create(waitTime)));
        }
    }
}
