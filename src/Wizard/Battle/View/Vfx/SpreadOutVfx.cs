/*
 * Animates a list of cards into a fan. Each card is made active, then tweened to a precomputed
 * local position and rotation, then given a spawn spark played with a sound. Positions and
 * rotations are computed once, when the animation is built, from the card count, the _isVisible
 * flag and the battle camera's tilt. Because of this, subclasses must set _isVisible before
 * calling CreateSpreadOutVfx. During recovery only the activation step is kept, and subclasses can
 * turn off the spark stage through IsPlaySparkEffect.
 */
namespace Wizard.Battle.View.Vfx
{
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using Wizard.Battle.View.Vfx.Mgr;

    public class SpreadOutVfx : SequentialVfxPlayer
    {
        protected const float Z_SPAWN_OFFSET = 5.0f;

        /// <summary>カードを整理する時間</summary>
        protected const float CARD_SORT_TIME = 0.2f;

        /// <summary>カードを整理する時間</summary>
        protected const float CARD_WAIT_SORT_TIME = 0.15f;

        /// <summary>カード間隔の最大値</summary>
        protected const float BW_MAX = 700.0f;

        /// <summary>カード間隔の基礎値</summary>
        protected const float C_BASE_X = 200.0f;

        /// <summary>出現発光みたいなの（なんていうんだ？）にかける時間</summary>
        protected const float TOKEN_SPAWN_TIME = 0.2f;

        /// <summary>出現発光（パーティクル）にかける時間</summary>
        protected const float FRAME_SPARK_TIME = 0.1f;

        /// <summary>このカード数を境に出現発光を徐々に非表示にする</summary>
        protected const float EFFECT_ALPHA_CARD_MAX = 30.0f;

        /// <summary>出現発光を徐々に非表示にする際の、エフェクト色の計算に使う割合</summary>
        protected const float EFFECT_ALPHA_RATE = 0.8f;

        /// <summary>出現発光を徐々に非表示にする際の、エフェクト色の計算に使うオフセット</summary>
        protected const float EFFECT_ALPHA_OFFSET = 0.3f;

        /// <summary>カード表裏。</summary>
        protected bool _isVisible = false;

        /// <summary>
        /// Face-down cards are turned 180 degrees about Y; face-up cards get a slight -5 degree
        /// turn.
        /// </summary>
        protected float GetRotationY => this._isVisible == false ? 180 : (-5);

        /// <summary>
        /// 出現発光（パーティクル）を再生したら true 。
        /// </summary>
        protected virtual bool IsPlaySparkEffect => true;

        /// <summary>
        /// Target local position and Euler rotation for one card in the fan, indexed in step with
        /// the card list.
        /// </summary>
        protected class SortTransform
        {
            public Vector3 sortPosition;
            public Vector3 sortRotation;
            public SortTransform(Vector3 _sortPosition, Vector3 _sortRotation)
            {
                this.sortPosition = _sortPosition;
                this.sortRotation = _sortRotation;
            }
        };

        protected VfxBase CreateSpreadOutVfx(List<BattleCardBase> drawList)
        {
            var sequentialVfxPlayer = SequentialVfxPlayer.Create();

            var sortTransforms = this.GetSortTransforms(drawList);

            var gameMgr = GameMgr.GetIns();

            // Activation is registered before the recovery check, so the cards still appear when
            // no motion is played.
            sequentialVfxPlayer.Register(InstantVfx.Create(() =>
            {
                for (int i = 0; i < drawList.Count; i++)
                {
                    drawList[i].BattleCardView.GameObject.SetActive(true);
                }
            }));

            if (BattleManagerBase.GetIns().IsRecovery)
            {
                return sequentialVfxPlayer;
            }

            // Spark alpha fades as the fan grows: 15 cards give (1 - 0.5) * 0.8 + 0.3 = 0.7, 30 or
            // more give 0.3, and a few cards clamp to 1.
            var alpha = Mathf.Clamp01((1.0f - Mathf.Clamp01(drawList.Count / SpreadOutVfx.EFFECT_ALPHA_CARD_MAX)) * SpreadOutVfx.EFFECT_ALPHA_RATE + SpreadOutVfx.EFFECT_ALPHA_OFFSET);
            Color effectColor = new Color(1, 1, 1, alpha);
            var parallelVfxPlayer = ParallelVfxPlayer.Create();
            var spawnEffectParallelVfxPlayer = ParallelVfxPlayer.Create();
            for (int i = 0; i < drawList.Count; i++)
            {
                // Copied so that each closure keeps its own index and not the loop variable's last
                // value.
                int index = i;
                parallelVfxPlayer.Register(InstantVfx.Create(() =>
                {
                    iTween.MoveTo(drawList[index].BattleCardView.GameObject,
                      iTween.Hash("position", sortTransforms[index].sortPosition,
                            "time", CARD_SORT_TIME,
                            "islocal", true,
                            "easetype", iTween.EaseType.easeInOutQuad));

                    iTween.RotateTo(drawList[index].BattleCardView.GameObject,
                      iTween.Hash("rotation", sortTransforms[index].sortRotation,
                            "time", CARD_SORT_TIME,
                            "islocal", true,
                            "easetype", iTween.EaseType.easeInOutQuad));
                }));

                // Sparks are made for at most the first 50 cards; later cards still move but get
                // no spark.
                if (i < 50)
                {
                    spawnEffectParallelVfxPlayer.Register(InstantVfx.Create(() =>
                    {
                        var e = gameMgr.GetEffectMgr().Start(
                          EffectMgr.EffectType.CMN_CARD_DRAW_4,
                          drawList[index].BattleCardView.GameObject.transform.position,
                          drawList[index].BattleCardView.GameObject);

                        // Copies the card's rotation so the particle lines up with the tilted
                        // card.
                        e.gameObject.transform.rotation = drawList[index].BattleCardView.GameObject.transform.rotation;

                        MotionUtils.ChangeParticleSystemColor(e.GetGameObjIns(), effectColor);
                    }));
                }
            }

            // A single card gets no sort tween and no sort wait.
            if (drawList.Count > 1)
            {
                sequentialVfxPlayer.Register(parallelVfxPlayer);
                // This wait of 0.15 is shorter than the 0.2 tween time, so the spark stage starts
                // while the cards are still settling.
                sequentialVfxPlayer.Register(WaitVfx.Create(CARD_WAIT_SORT_TIME));
            }

            if (this.IsPlaySparkEffect)
            {
                // The sound and all spark spawns start together as one parallel group, followed by
                // a short fixed wait.
                var chanceCommandParallelVfxPlayer = ParallelVfxPlayer.Create();
                chanceCommandParallelVfxPlayer.Register(InstantVfx.Create(() =>
                {
                    gameMgr.GetSoundMgr().PlaySe(Se.TYPE.SYS_CMN_CARD_DRAW_4);
                }));

                chanceCommandParallelVfxPlayer.Register(spawnEffectParallelVfxPlayer);
                sequentialVfxPlayer.Register(chanceCommandParallelVfxPlayer);
                sequentialVfxPlayer.Register(WaitVfx.Create(FRAME_SPARK_TIME));
            }

            return sequentialVfxPlayer;
        }

        protected Vector3 GetSortPosition(List<BattleCardBase> drawList, int i, int cNum)
        {
            // Fan width grows by 200 per gap and is capped at 700: 3 cards give 400, 5 or more
            // give 700, and one card gives 0.
            var bw = Mathf.Min(SpreadOutVfx.C_BASE_X * (cNum - 1), SpreadOutVfx.BW_MAX);

            float ease, easing;

            // Normalised slot, from 0 for the first card to 1 for the last; a single card sits at
            // 0.
            var position = (cNum > 1 ? i / (float)(cNum - 1) : 0.0f);

            // Each half of the range is remapped to 0..1, eased with its own curve, and scaled
            // back into its own half.
            if (position < 0.5f)
            {
                ease = MotionUtils.GetEase(position * 2.0f, MotionUtils.EaseType.easeOutQuad) * 0.5f;
            }
            else
            {
                ease = MotionUtils.GetEase(position * 2.0f - 1.0f, MotionUtils.EaseType.easeInQuad) * 0.5f + 0.5f;
            }

            // Peaks at 1 when ease is 0.5 and drops to 0 when ease is 0 or 1, which lifts the
            // middle cards into an arc.
            easing = 1.0f - Mathf.Abs(ease - 0.5f) * 2.0f;

            // Example with 5 cards: x runs -350, -175, 0, 175, 350; y = easing * 45 - 50 goes from
            // -50 at the ends to -5 at the peak; z is fixed at -330.
            return new Vector3(bw * position - bw * 0.5f, (this._isVisible ? 1 : 1) * easing * 45.0f - 50.0f, -330.0f);
        }

        protected Vector3 GetSortRotation(List<BattleCardBase> drawList, int i, int cNum)
        {
            var rotationRatio = cNum > 1 ? i / (float)(cNum - 1) : 0;
            // The tilt spread is 3 degrees per card, signed by face: 5 face-up cards give r = 15,
            // so Z runs from 7.5 on the first card to -7.5 on the last, and face-down cards mirror
            // this.
            float r = cNum * 3.0f * (this._isVisible ? 1 : -1);
            // X copies the camera's tilt as read when the animation is built.
            return new Vector3(
              drawList[i].BattleCardView.m_BattleCamera.BattleCameraRot.x,
              this.GetRotationY,
              (rotationRatio * -r) + r * 0.5f);
        }

        /// <summary>
        /// Builds one entry per card in list order, so indexes match drawList in
        /// CreateSpreadOutVfx.
        /// </summary>
        protected List<SpreadOutVfx.SortTransform> GetSortTransforms(List<BattleCardBase> drawList)
        {
            var retList = new List<SpreadOutVfx.SortTransform>();

            int cNum = drawList.Count;
            for (int i = 0; i < cNum; i++)
            {
                var pos = this.GetSortPosition(drawList, i, cNum);

                var rot = this.GetSortRotation(drawList, i, cNum);

                retList.Add(new SpreadOutVfx.SortTransform(pos, rot));
            }

            return retList;
        }
    }
}
