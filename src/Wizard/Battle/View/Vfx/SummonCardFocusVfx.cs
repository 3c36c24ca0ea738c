/*
 * Card animations used at summon time. Enemy and player focus steps bring the card to the centre
 * and enlarge it. Preparation attaches cards to the in-play view, hidden and inactive. An orb
 * flies from the card to its field slot, and a camera shake is scaled by the card's cost.
 * SummonUnitVfx and SummonUnitOverflowVfx combine the orb flight and shake with the in-play
 * animation. Several steps skip their motion during recovery.
 */
namespace Wizard.Battle.View.Vfx
{
    using UnityEngine;
    using Wizard.Battle.View.Vfx.Mgr;

    public class EnemySummonCardFocusVfx : SequentialVfxPlayer
    {
        /// <summary>
        /// The move tween leaves out "islocal", so this is a world position, while the rotation and
        /// scale tweens run in local space.
        /// </summary>
        private static readonly Vector3 CENTER_POSITION = new Vector3(0.0f, -0.2f, -1.0f);
        public const float WAIT_TIME = 0.5f;
        private const float WATCH_WAIT_TIME = 0.0f;

        public EnemySummonCardFocusVfx(IBattleCardView cardView, float rearrangeTime = WAIT_TIME, bool isSelectTarget = false)
        {
            if (BattleManagerBase.GetIns().IsRecovery)
            {
                return;
            }

            // In admin watch, a target-selecting play gets zero time, so the card snaps into place
            // and the closing wait is zero.
            if (GameMgr.GetIns().IsAdminWatch && (isSelectTarget))
            {
                rearrangeTime = WATCH_WAIT_TIME;
            }
            
            this.Register(new ShowCardNumberLabelVfx(cardView, true, true, true));

            this.Register(InstantVfx.Create(() =>
            {
                // 位置変更
                if (rearrangeTime > 0.0f)
                {
                    iTween.MoveTo(cardView.GameObject,
                          iTween.Hash("position", CENTER_POSITION,
                                      "time", rearrangeTime,
                                      "easetype", iTween.EaseType.easeOutExpo));
                }

                OpenCardVfx.RotateToAndShowCardName(
                  cardView,
                  iTween.Hash("rotation", new Vector3(cardView.m_BattleCamera.BattleCameraRot.x, 0.0f, 0.0f),
                              "time", rearrangeTime,
                              "islocal", true,
                              "easetype", iTween.EaseType.easeOutExpo));

                // 拡大
                iTween.ScaleTo(cardView.GameObject,
                      iTween.Hash("scale", Global.CARD_BATTLE_SCALE,
                                  "time", rearrangeTime,
                                  "islocal", true,
                                  "easetype", iTween.EaseType.easeOutExpo));

                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_ENEMY_CARD_OPEN);
            }));

            // Holds the sequence for the same time as the tweens, so later steps start once they
            // have finished.
            this.Register(WaitVfx.Create(rearrangeTime));
        }
    }

    public class PlayerSummonCardFocusVfx : SequentialVfxPlayer
    {
        public PlayerSummonCardFocusVfx(IBattleCardView cardView, float rotationAmount, float rearrangeTime)
        {
            if (BattleManagerBase.GetIns().IsRecovery)
            {
                return;
            }

            this.Register(InstantVfx.Create(() =>
            {
                // プレイヤーは縦に表示させる
                iTween.MoveTo(cardView.GameObject,
                      iTween.Hash("position", new Vector3(0.0f, -0.2f, -1.0f),
                                  "time", rearrangeTime,
                                  "easetype", iTween.EaseType.easeOutExpo));

                // RotateAdd turns the card by rotationAmount about local Y, relative to its
                // current angle, so the caller decides how far it turns.
                iTween.RotateAdd(cardView.GameObject,
                      iTween.Hash("y", rotationAmount,
                                  "time", rearrangeTime,
                                  "islocal", true,
                                  "easetype", iTween.EaseType.easeOutExpo));

                // 拡大
                iTween.ScaleTo(cardView.GameObject,
                      iTween.Hash("scale", Global.CARD_BATTLE_SCALE,
                                  "time", rearrangeTime,
                                  "islocal", true,
                                  "easetype", iTween.EaseType.easeOutExpo));
            }));

            this.Register(WaitVfx.Create(rearrangeTime));
        }
    }

    /// <summary>
    /// Has two entry points: a single picked card, or a batch of summoned cards plus overflow cards
    /// that are attached but not laid out.
    /// </summary>
    public class SummonCardPreperationVfx : SequentialVfxPlayer
    {
        public SummonCardPreperationVfx(BattleCardBase pickCard)
        {
            this.Register(InstantVfx.Create(() =>
            {
                SummonCardPreperationVfx.PrepareCardForSummon(pickCard, false);
                pickCard.BattleCardView.InitializeBattleCardIcon(pickCard, pickCard.Skills);
            }));
        }

        public SummonCardPreperationVfx(System.Collections.Generic.IEnumerable<BattleCardBase> summonedCards, System.Collections.Generic.IEnumerable<BattleCardBase> overflowCards)
        {
            this.Register(InstantVfx.Create(() =>
            {
                // The summoned cards are laid out in a single call, and after that the overflow
                // cards are only attached.
                SummonCardPreperationVfx.PrepareCardsForSummon(summonedCards);
                foreach (var card in overflowCards)
                {
                    SummonCardPreperationVfx.PrepareCardForSummon(card, true);
                }
            }));
        }

        /// <summary>
        /// Every card is attached, made inactive and scaled to 1; only non-overflow cards are also
        /// flagged hidden and added to the in-play layout with 0.1.
        /// </summary>
        private static void PrepareCardForSummon(BattleCardBase pickCard, bool isOverflow)
        {
            AttachInPlayView(pickCard);
            pickCard.BattleCardView.GameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            if (!isOverflow)
            {
                var battlePlayerBase = pickCard.SelfBattlePlayer;
                pickCard.BattleCardView.isHiddenFromInPlayView = true;
                battlePlayerBase.BattleView.InPlayView.AddCardToView(pickCard.BattleCardView, 0.1f);
            }
        }

        private static void PrepareCardsForSummon(System.Collections.Generic.IEnumerable<BattleCardBase> cards)
        {
            // Returns on an empty sequence, because First below throws when there is no element.
            if (!System.Linq.Enumerable.Any(cards))
            {
                return;
            }

            foreach (var card in cards)
            {
                AttachInPlayView(card);
            }

            // All cards go to the in-play view of the first card's owner.
            var battlePlayerBase = System.Linq.Enumerable.First(cards).SelfBattlePlayer;
            var cardViews = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(cards, c => c.BattleCardView));

            foreach (var card in cards)
            {
                card.BattleCardView.isHiddenFromInPlayView = true;
            }
            battlePlayerBase.BattleView.InPlayView.AddCardsToView(cardViews, 0.1f);
        }

        /// <summary>
        /// Leaves the view attached, unrotated, at unit scale and inactive, so a later step must
        /// activate it.
        /// </summary>
        private static void AttachInPlayView(BattleCardBase card)
        {
            var cardView = card.BattleCardView;
            cardView.HideHandCardInfo();
            cardView.Transform.localScale = Vector3.one;
            card.SelfBattlePlayer.BattleView.InPlayView.AttachCardView(cardView);
            cardView.Transform.rotation = Quaternion.identity;
            cardView.GameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 中央に表示されていたカードをフィールドに戻す時の演出
    /// </summary>
    public class SummonCardTransformToOrbVfx : SequentialVfxPlayer
    {
        /// <summary>
        /// Builds a quadratic Bezier path. It runs from the orb's current position to the card's
        /// slot in the in-play view. It bends through a point one unit from the card, in a random
        /// direction in the XY plane.
        /// </summary>
        private UnityEngine.Vector3[] OrbMovePath(UnityEngine.Vector3 firstPos, BattleCardBase pickCard, UnityEngine.GameObject orb)
        {
            var desPos = pickCard.SelfBattlePlayer.BattleView.InPlayView.GetPositionInView(
                pickCard.BattleCardView, true);

            // オーブが中心点から飛んでくる（ランダムに角度を指定する）
            float sAngle = UnityEngine.Random.value * 360.0f;

            // Example: an angle of 90 puts the control point one unit above firstPos, so the orb
            // bends upward first.
            var controlPos = firstPos + new UnityEngine.Vector3(UnityEngine.Mathf.Cos(sAngle / 180.0f * UnityEngine.Mathf.PI), UnityEngine.Mathf.Sin(sAngle / 180.0f * UnityEngine.Mathf.PI), 0.0f);
            var pathArray = MotionUtils.GetBezierQuad(orb.transform.position, controlPos, desPos);

            return pathArray;
        }

        public SummonCardTransformToOrbVfx(BattleCardBase pickCard)
        {
            this.Register(InstantVfx.Create(() =>
            {
                pickCard.BattleCardView.GameObject.transform.localScale = UnityEngine.Vector3.one;

                var firstPos = pickCard.BattleCardView.Transform.position;

                var orb = GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_CARD_SET_3, firstPos).GetGameObjIns();

                var pathArray = OrbMovePath(firstPos, pickCard, orb);

                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SUMMON_FALL);

                // The tween time of 0.4 matches the wait registered below, so the next step starts
                // when the orb lands.
                iTween.MoveTo(orb, iTween.Hash("path", pathArray,
                                                "time", 0.4f,
                                                "easetype", iTween.EaseType.easeInQuad,
                                                "name", nameof(SummonCardTransformToOrbVfx)));
            }));

            this.Register(Vfx.WaitVfx.Create(0.4f));
        }
    }

    /// <summary>
    /// For non-tokens outside recovery, it can show the side log, then flies the orb, then plays
    /// the camera shake alongside the in-play animation. Tokens and recovery get only the in-play
    /// animation.
    /// </summary>
    public class SummonUnitVfx : SequentialVfxPlayer
    {
        public SummonUnitVfx(BattleCardBase pickCard, bool isToken, bool playVoice, Wizard.Battle.Resource.IBattleResourceMgr resourceMgr, VfxBase summonEffect = null, bool isEvoVoice = false, float voiceWaitTime = -1f)
        {
            if (!isToken && !BattleManagerBase.GetIns().IsRecovery)
            {
                if (PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.SHOW_SIDE_LOG))
                {
                    // The side log flags are on only while the description text is built and are
                    // then turned off; the text is fixed at construction and shown later.
                    pickCard.SelfBattlePlayer.IsShowSideLog = true;
                    pickCard.OpponentBattlePlayer.IsShowSideLog = true;
                    var skillDesc = pickCard.GetCardSkillDescription(true);
                    pickCard.SelfBattlePlayer.IsShowSideLog = false;
                    pickCard.OpponentBattlePlayer.IsShowSideLog = false;
                    this.Register(InstantVfx.Create(() =>
                    {
                        ImmediateVfxMgr.GetInstance().Register(new ShowSideLogVfx(pickCard, null, pickCard.SelfBattlePlayer.BattleView.GetSideLogControl(false), skillDesc, 3.0f, false));
                    }));
                }
            }

            var parallelVfxPlayer = ParallelVfxPlayer.Create();
            if (!isToken && !BattleManagerBase.GetIns().IsRecovery)
            {
                this.Register(new SummonCardTransformToOrbVfx(pickCard));
                parallelVfxPlayer.Register(new SummonCardShakeCameraVfx(pickCard));
            }
            // Always added, even for tokens and during recovery.
            var summonCardInPlayVfx = new SummonCardInPlayVfx(pickCard, playVoice, resourceMgr, summonEffect, isEvoVoice, voiceWaitTime);
            parallelVfxPlayer.Register(summonCardInPlayVfx);

            this.Register(parallelVfxPlayer);
        }
    }

    /// <summary>
    /// Works like SummonUnitVfx for overflow cards, without the side log; the scale is reset at
    /// once, at construction, not during playback.
    /// </summary>
    public class SummonUnitOverflowVfx : SequentialVfxPlayer
    {
        public SummonUnitOverflowVfx(BattleCardBase pickCard, int overflowIndex, bool isToken, Wizard.Battle.Resource.IBattleResourceMgr resourceMgr, VfxBase summonEffect = null)
        {
            var parallelVfxPlayer = ParallelVfxPlayer.Create();
            pickCard.BattleCardView.GameObject.transform.localScale = Vector3.one;
            if (!isToken && !BattleManagerBase.GetIns().IsRecovery)
            {
                this.Register(new SummonCardTransformToOrbVfx(pickCard));
                parallelVfxPlayer.Register(new SummonCardShakeCameraVfx(pickCard));
            }
            parallelVfxPlayer.Register(new SummonOverflowCardInPlayVfx(pickCard, overflowIndex, resourceMgr, summonEffect));

            this.Register(parallelVfxPlayer);
        }
    }

    public class SummonCardShakeCameraVfx : SequentialVfxPlayer
    {
        public SummonCardShakeCameraVfx(BattleCardBase pickCard)
        {
            this.Register(InstantVfx.Create(() =>
            {
                var desPos = pickCard.SelfBattlePlayer.BattleView.InPlayView.GetPositionInView(
                        pickCard.BattleCardView, true);

                // Starts the background field effect at the card's slot in the in-play view.
                pickCard.BattleCardView.m_BackGround.StartFieldSetEffect(desPos);
            }));

            // Shake strength is cost * 0.03 on each axis with a time of 0.3: cost 4 gives 0.12,
            // and the cap of 10 gives 0.3.
            this.Register(pickCard.BattleCardView.m_BattleCamera.ShakeCamera(UnityEngine.Vector3.one * (this.GetShakeCameraCost(pickCard)*0.03f), 0.3f, 0.0f));
            // ShakeComplete plays only after a 0.3 wait inside this nested sequence.
            this.Register(SequentialVfxPlayer.Create(new VfxBase[]
            {
                WaitVfx.Create(0.3f),
                pickCard.BattleCardView.m_BattleCamera.ShakeComplete()
            }));
        }

        /// <summary>
        /// 【カンレー命中】゙ (20210202仕様変更)
        ///・通常時位置エフェクト、手札→フィールド状態に戻す際の演出として畳まれるカードのコスト値に依存してエフェクトが大きくなるようにしたい
        /// </summary>
        private int GetShakeCameraCost(BattleCardBase card)
        {
            int cost = 0;
            // A card whose fixed-cost condition holds uses FixedUseCost; any other card uses its
            // base cost, so a base cost of 12 is cut to 10 below.
            if (card.CheckConditionFixedUseCost(false))
            {
                cost = card.FixedUseCost;
            }
            else
            {
                cost = card.BaseParameter.Cost;
            }

            // 同じ大きさ以上のエフェクトは出ないように
            cost = UnityEngine.Mathf.Min(10, cost);
            return cost;
        }
    }
}
