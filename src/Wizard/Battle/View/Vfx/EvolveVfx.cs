/*
 * Builds the whole on-board evolve presentation in the constructor as one long ordered chain of
 * registered steps. Shared locals are captured by closures: loader callbacks and early steps fill
 * them, and later steps read them, so the steps must keep this order. Input is locked at
 * construction and released only by the last step. The flow locks the UI, plays a charge effect
 * and waits for assets, updates evolve points, then lifts and flips the card toward the camera and
 * shakes. It then swaps in the evolved image via EvolveImageChangeVfx and spins the card. Finally
 * it drops the card back onto its board slot with set effects, evolve effect and voice, and
 * rearranges the board.
 */
using UnityEngine;
using System;
using Cute;
using Wizard.Battle.Resource;

using SBattleLoad = Wizard.Battle.Load;

namespace Wizard.Battle.View.Vfx {
    using static Cute.Toolbox;
    /// <summary>
    /// 进化演出
    /// </summary>
    public class EvolveVfx : Vfx.EvolveVfxBase {
        /// <summary>
        /// Touch-blocking vfx held from the lock at construction until the final unlock step; null
        /// means no block is active.
        /// </summary>
        private CanNotTouchCardVfx _canNotTouchCardVfx;
        /// <summary>
        /// Seconds passed to PlayEmotion for the class character's evolve emotion.
        /// </summary>
        readonly float SHOW_EMOTION_TIME = 3f;
        /// <summary>
        /// 进化的TWEEN演出
        /// </summary>
        public EvolveVfx(BattleCardBase card, IBattleResourceMgr resourceMgr) {
            var cardTemplate = card.BattleCardView.CardTemplate;
            // Filled with the card's local position when the lift step runs, and restored when the
            // card returns to the board.
            Vector3 cardPos = Vector3.zero;

            // These stay null until the WaitLoadEffectVfx callbacks run. The PlayEffectVfx steps
            // read them through lambdas, so they get the loaded objects at play time rather than
            // the null seen at construction.
            GameObject effect1GameObject = null;
            GameObject effect2GameObject = null;
            GameObject effect3GameObject = null;
            GameObject ef = null;
            // Set in the CMN_CARD_SET_3 step and read by the field set effect, the evolve effect
            // position callback and the landing steps, all of which are registered after it.
            Vector3 cardFinalGlobalPosition = Vector3.zero;

            // Called directly, not as a step, so input is blocked as soon as this vfx is created.
            ToggleTouchable(false);

            Register(InstantVfx.Create(() => {
                var mgr = BattleManagerBase.GetIns();
                if (card.SelfBattlePlayer.IsPlayer) {
                    // HACK: 進化時にターン終了ボタンエフェクト消失対策
                    //   ターン終了ボタンがクリック可能で Enable() を呼んでいる場合
                    //   演出終了後に Enable() が呼ばれないため演出前に Disable() しておく
                    mgr.BattlePlayer.PlayerBattleView.TurnEndButtonUI.HideBtn();
                    mgr.BattleUIContainer.DisableMenu();
                    Wizard.Battle.UI.BattleLogManager.GetInstance().DisableButton();
                }

                // Closes the detail panel only when it is showing this card.
                if (mgr.DetailMgr.DetailPanelControl._card == card) mgr.BattlePlayer.PlayerBattleView.HideDetailPanel();

                // 観戦モードの場合は強制で表示を戻す
                if (GameMgr.GetIns().IsWatchBattle) {
                    var watchBattleMgr = mgr as NetworkWatchBattleMgr;
                    if (watchBattleMgr != null) {
                        // Pushed to the immediate queue rather than into this chain, so the
                        // position reset does not delay the following steps.
                        mgr.VfxMgr.RegisterImmediateVfx(
                            watchBattleMgr.CreateVfxResetPositionByCardBase(card));
                    }
                }
            }));

            /* マナが貯まって、進化完了の演出 */
            Register(InstantVfx.Create(() => {
                                       GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_CARD_EVO_4, card.BattleCardView.GameObject.transform.position);
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_CMN_CARD_SELECT_3);
            }));

            var cardParameter = card.BaseParameter;

            //ローカルで管理。
            //汎用エフェクトファイル名
            string effectResourcePath = cardParameter.EvolEffectPath.Length > 0 ? cardParameter.EvolEffectPath[0] : "";

            // Loads the card's own effect resource and the three common evolve effects in
            // parallel; each effect callback stores its object in the matching local.
            ParallelVfxPlayer vfx = ParallelVfxPlayer.Create(
                new WaitLoadResourceVfx(new string[] {
                    Cute.Toolbox.ResourcesManager.GetAssetTypePath(effectResourcePath, Cute.ResourcesManager.AssetLoadPathType.Effect2D, false),
                }, () => {

                }),

                new WaitLoadEffectVfx("cmn_card_evo_1", (e) => {effect1GameObject = e;}),
                new WaitLoadEffectVfx("cmn_card_evo_2", (e) => {effect2GameObject = e;}),
                new WaitLoadEffectVfx("cmn_card_evo_3", (e) => {effect3GameObject = e;}));

            // vfx itself is never registered; it is handed to CreateNowLoadingVfx, and that result
            // is registered in its place.
            var vfxInteractionLock = UIManager.GetInstance().CreateNowLoadingVfx(vfx);

            Register(vfxInteractionLock);

            Register(InstantVfx.Create(() => {
                        card.BattleCardView._inPlayFrameEffect.HideFrameEffect();
                    }));

            var player = card.SelfBattlePlayer;

            // The EP count (cast to int) and the wait turns are read here at construction, not
            // when the step plays.
            Register(new UpdateEpVfx(player.BattleView,
                        (int) player.CurrentEpCount,
                        player.EvolveWaitTurnCount));
            Register(InstantVfx.Create (() => {
                player.BattleView.EpIcon.GetComponent<UISprite>().spriteName = "battle_icon_evo_off";
            }));

            Register(CreateEvolveTrailEffect(card));

            // The emotion vfx is created now, but it is only queued as an immediate vfx when its
            // step runs, so it plays alongside the chain instead of blocking it.
            VfxBase startEmotionVfx;
            // Cycles through 1, 2 and 3 by cumulative evolve count: count 1 gives 1, 3 gives 3 and
            // 4 gives 1. A count of 0 gives (-1 % 3) + 1 = 0, which falls to the default
            // EVOLUTION_1.
            int emotionNo = (card.SelfBattlePlayer._cumulativeEvolutionCount - 1) % 3 + 1;
            switch (emotionNo) {
            case 2 : startEmotionVfx = card.SelfBattlePlayer.Emotion.PlayEmotion(ClassCharaPrm.EmotionType.EVOLUTION_2, SHOW_EMOTION_TIME); break;
            case 3 : startEmotionVfx = card.SelfBattlePlayer.Emotion.PlayEmotion(ClassCharaPrm.EmotionType.EVOLUTION_3, SHOW_EMOTION_TIME); break;
            default : startEmotionVfx = card.SelfBattlePlayer.Emotion.PlayEmotion(ClassCharaPrm.EmotionType.EVOLUTION_1, SHOW_EMOTION_TIME); break;
            }
            Register(InstantVfx.Create(() => {
                        card.SelfBattlePlayer.BattleMgr.VfxMgr.RegisterImmediateVfx(startEmotionVfx);
            }));

            // Paired with StartIntoFrame later, once the card heads back to the board.
            Register(InstantVfx.Create(() => {
                        ((ClassBattleCardBase)card.SelfBattlePlayer.Class).ClassBattleCardView.StartOutFrame();
            }));

            // カードを盤面から取りカードの位置で大きくして表向け
            Register(ParallelVfxPlayer.Create(
                InstantVfx.Create(() => {
                    // Saves the board position before the card is moved, then starts it rotated to
                    // y 180 so that RotateToAndShowCardName turns it face-up to y 0 in the same
                    // 0.5s as the move.
                    cardPos = card.BattleCardView.GameObject.transform.localPosition;
                    card.BattleCardView.m_BackGround.SetShaderGlobalColorBG.ChangeGlobalShaderColorFadeIn();

                    card.BattleCardView.GameObject.transform.localRotation = Quaternion.Euler(new Vector3(-10, 180, 0));

                    // Stops any running tween on the wrap and zeroes its local transform, so the
                    // flip starts from a neutral pose.
                    iTween.Stop(card.BattleCardView.CardWrapObject);
                    card.BattleCardView.CardWrapObject.transform.localPosition = Vector3.zero;
                    card.BattleCardView.CardWrapObject.transform.localRotation = Quaternion.identity;

                    // Shows the pre-evolve base attack and life while the card is lifted.
                    card.BattleCardView.UpdateOffence(card.BaseParameter.Atk);
                    card.BattleCardView.UpdateLife(card.BaseParameter.Life);

                    // The world point (-0.25, -0.25, -1.2) is reused later: the card is snapped to
                    // it, and the set effects spawn there.
                    iTween.MoveTo(card.BattleCardView.GameObject, iTween.Hash(
                                      "position", new Vector3(-0.25f, -0.25f, -1.2f),
                                      "time", 0.5f,
                                      "easetype", iTween.EaseType.easeInOutExpo));

                    OpenCardVfx.RotateToAndShowCardName(card.BattleCardView, iTween.Hash(
                        "y", 0,
                        "time", 0.5f,
                        "easetype", iTween.EaseType.easeInOutExpo));
                }),

                new PlayEffectVfx(() => effect1GameObject, card.BattleCardView.GameObject.transform, false, false, false),

                WaitVfx.Create(0.25f)
            ));

            // フィールド表示と同じに
            Register(InstantVfx.Create(() => {
                // Switches the template to a hand-card layout: normal mesh, card and labels on;
                // field mesh, skill icon and in-play model off.
                cardTemplate.NormalCardBaseMeshTemp.gameObject.SetActive(true);
                cardTemplate.CardNormalTemp.gameObject.SetActive(true);
                cardTemplate.AtkLabelTemp.transform.parent.gameObject.SetActive(false);
                cardTemplate.LifeLabelTemp.transform.parent.gameObject.SetActive(false);
                cardTemplate.NormalAtkLabelTemp.gameObject.SetActive(true);
                cardTemplate.NormalLifeLabelTemp.gameObject.SetActive(true);
                cardTemplate.NormalAtkLabelTemp.enabled = true;
                cardTemplate.NormalLifeLabelTemp.enabled = true;
                cardTemplate.NormalCostLabelTemp.enabled = true;
                cardTemplate.HideOrShowCardDetail(true);
                cardTemplate.FieldNormalMeshTemp.gameObject.SetActive(false);
                cardTemplate.SkillIconTemp.gameObject.SetActive(false);
                card.BattleCardView.InPlayModelActive = false;
            }));
            Register(WaitVfx.Create(0.25f));

            var shakeVfx = ParallelVfxPlayer.Create();
            // カメラ（するどく）振動
            for (int i = 0; i < 5; i++) {
                // For i = 0..4, the vector argument grows as i*0.02 per axis (0 to 0.08) and the
                // last argument as i*0.1 (0 to 0.4).
                shakeVfx.Register(card.BattleCardView.m_BattleCamera.ShakeCamera(Vector3.one * (i * 0.02f), 0.1f, i * 0.1f));
            }
            // CMN_CARD_EVO_2
            shakeVfx.Register(new PlayEffectVfx(() => effect2GameObject, card.BattleCardView.Transform, false, false, false));
            // The five shakes and the second evolve effect run together, followed by a 0.3s wait.
            Register(shakeVfx);
            Register(WaitVfx.Create(0.3f));

            Register(InstantVfx.Create(() => {
                // The wrap is hidden and the current attack, life, cost and name are written while
                // it stays hidden.
                card.BattleCardView.CardWrapObject.SetActive(false);
                card.BattleCardView.UpdateParameterView(card.Atk, card.Life, card.Cost, card.BaseParameter.CardName);
            }));

            // 准备imageChanger
            var after = cardParameter;
            {
                // The evolved material is loaded and applied first. The following step then sets
                // the labels to EvoAtk, EvoLife and cost, and keeps the field meshes, skill icon
                // and wrap hidden.
                Register(new EvolveImageChangeVfx(card, resourceMgr));
                // EvolveImageChangeVfxの最後でやっていたものをここに移動
                Register(InstantVfx.Create(() => {
                    cardTemplate.NormalAtkLabelTemp.text = "" + after.EvoAtk;
                    cardTemplate.NormalLifeLabelTemp.text =     "" + after.EvoLife;
                    card.BattleCardView.UpdateCostWithoutFixedUse(after.Cost);
                    cardTemplate.AtkLabelTemp.transform.parent.gameObject.SetActive(false);
                    cardTemplate.LifeLabelTemp.transform.parent.gameObject.SetActive(false);
                    cardTemplate.SkillIconTemp.gameObject.SetActive(false);
                    cardTemplate.FieldNormalMeshTemp.gameObject.SetActive(false);
                    cardTemplate.FieldEvolMeshTemp.gameObject.SetActive(false);
                    card.BattleCardView.CardWrapObject.SetActive(false);
                    card.BattleCardView.InPlayModelActive = false;
                }));
            }

            Register(card.BattleCardView.m_BattleCamera.ShakeComplete());

            // 進化図案、カードにぶつかって、カードを揺らす
            Register(
                ParallelVfxPlayer.Create(
                    InstantVfx.Create(() => {
                        // Stops the lift tween and snaps the card to the lifted point in case the
                        // tween has not finished. iTween RotateBy multiplies by 360, so 0.97 turns
                        // the card 349.2° in 0.3s. The later 0.05 adds 18° over 1.2s.
                        iTween.Stop(card.BattleCardView.GameObject);
                        card.BattleCardView.GameObject.transform.position =
                            new Vector3(-0.25f, -0.25f, -1.2f);

                        card.BattleCardView.GameObject.transform.localRotation = Quaternion.Euler(new Vector3(-10, 0, 0));

                        iTween.RotateBy(card.BattleCardView.GameObject, iTween.Hash(
                                            "y", 0.97f,
                                            "time", 0.3f,
                                            "easetype", iTween.EaseType.easeOutQuad));
                    }),

                    new PlayEffectVfx(
                        () => effect3GameObject,
                        card.BattleCardView.GameObject.transform, false, false, false)
                )
            );
            Register(InstantVfx.Create(() => {
                // The wrap is shown again once the impact effect has started.
                card.BattleCardView.CardWrapObject.SetActive(true);
            }));

            Register(WaitVfx.Create(0.3f));

            Register(InstantVfx.Create(() => {
                iTween.RotateBy(card.BattleCardView.GameObject, iTween.Hash(
                                    "y", 0.05f,
                                    "time", 1.2f,
                                    "easetype", iTween.EaseType.easeOutQuad));
            }));
            Register(WaitVfx.Create(1f));
            // An extra 0.2s wait is added only when the frame rate is 60.
            if(QualityManager.GetFrameRate() == 60)
                Register(WaitVfx.Create(0.2f));

            // OUT状態のまま盤面に戻る
            Register(InstantVfx.Create(() => {
                        ((ClassBattleCardBase)card.SelfBattlePlayer.Class).ClassBattleCardView.StartIntoFrame();
            }));

            Register(WaitVfx.Create(0.2f));

            // 盤面表示
            Register(InstantVfx.Create(() => {
                // Returns the card to the board view: fades out the background tint, restores the
                // saved local position, resets rotation and hides the wrap while the set effects
                // play.
                card.BattleCardView.m_BackGround.SetShaderGlobalColorBG.ChangeGlobalShaderColorFadeOut();

                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SUMMON_CARD_DROP);

                card.BattleCardView.GameObject.transform.localPosition = cardPos;

                card.BattleCardView.GameObject.transform.rotation = Quaternion.identity;

                card.BattleCardView.CardWrapObject.SetActive(false);

                // CMN_CARD_SET_2
                ef = GameMgr.GetIns().GetEffectMgr().Start(
                         EffectMgr.EffectType.CMN_CARD_SET_2,
                         new Vector3(-0.25f, -0.25f, -1.2f)).GetGameObjIns();
                ef.transform.rotation = Quaternion.identity;
            }));

            Register(new EvolveUnitMaskCardInPlayVfx(card.BattleCardView, true));

            Register(InstantVfx.Create(() => {
                // ef now points at the SET_3 effect; the SET_2 reference is no longer kept.
                ef = GameMgr.GetIns().GetEffectMgr().Start(
                         EffectMgr.EffectType.CMN_CARD_SET_3,
                         new Vector3(-0.25f, -0.25f, -1.2f)).GetGameObjIns();

                // Random angle from 0 to 360. GetBezierQuad gets the effect's position, a point
                // offset from the final slot by that angle, the final slot and 10. The effect then
                // follows the result for 0.4s, matching the 0.4s wait after.
                var destRndAngle = UnityEngine.Random.value * 360.0f;
                // First assignment of the final board position; every later step that reads it
                // runs after this one.
                cardFinalGlobalPosition =
                    card.SelfBattlePlayer.BattleView.InPlayView.GetPositionInView(card.BattleCardView, true);

                var destPos =
                    cardFinalGlobalPosition + (Vector3)MotionUtils.GetPositionByAngle(destRndAngle);

                var pathTemp = MotionUtils.GetBezierQuad(
                                   ef.transform.position, destPos, cardFinalGlobalPosition, 10);

                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SUMMON_FALL);
                iTween.MoveTo(ef, iTween.Hash(
                                  "path", pathTemp,
                                  "time", 0.4f,
                                  "easetype", iTween.EaseType.easeInQuad));
            }));

            Register(WaitVfx.Create(0.4f));

            // Shake strength scales with cost, for example cost 5 gives 0.15 on each axis.
            Register(ParallelVfxPlayer.Create(
                         card.BattleCardView.m_BattleCamera.ShakeCamera(
                             Vector3.one * (card.Cost * 0.03f), 0.3f, 0),
                         InstantVfx.Create(() => {
                             card.BattleCardView.m_BackGround.
                             StartFieldSetEffect(cardFinalGlobalPosition);
                         })));

            //------------------------------------------------------------------
            // SE+書き換え可能エフェクト演出

            //書き換え用エフェクトファイル名
            var setEffectType = cardParameter.EvoEffectType;
            //書き換え用SEファイル名
            string setSePath = cardParameter.EvolSePath.Length > 0 ? cardParameter.EvolSePath[0]    : "";

            // The evolve effect receives the final position through a lambda, so it reads the
            // value set in the SET_3 step when it is called.
            Register(new BattleEffectPlaybackVfx(effectResourcePath, setEffectType, setSePath, (effectBattle) => {
                return new EvolveEffectBattleVfx(effectBattle, card.BattleCardView, resourceMgr,
                    () => {
                        return cardFinalGlobalPosition;
                    });
            }));

            // The voice resource is loaded before the evolve voice plays.
            Register(new WaitLoadVoiceResourceVfx(card.BattleCardView, card.BattleCardView.VoiceInfo.VoiceId));
            //CV停止防止 ここから
            Register(new PlayCRISoundVfx(card.BattleCardView, card.BattleCardView.VoiceInfo.GetEvolutionVoice().Voice));
            //CV停止防止 ここまで

            // 攻撃力、体力が更新し、カードは盤面に落ちる
            Register(ParallelVfxPlayer.Create(
                RefreshAttackAndHealthAfterEvolve(card),
                InstantVfx.Create(() => {
                    var cardObj = card.BattleCardView.GameObject;
                    // Random tilt from -20° to 20° on x and y (Random.value from 0 to 1, times 40,
                    // minus 20), with z at 0.
                    var rot = new Vector3(UnityEngine.Random.value * 40f - 20f, UnityEngine.Random.value * 40f - 20f, 0);
                    // Snaps to the final slot and shows the skill icon and wrap. It then lifts to
                    // z -0.2 and tilts over 0.2s, in parallel with the stat refresh.
                    cardObj.transform.position = cardFinalGlobalPosition;
                    cardTemplate.SkillIconTemp.gameObject.SetActive(true);
                    card.BattleCardView.CardWrapObject.SetActive(true);

                    iTween.MoveTo(card.BattleCardView.GameObject, iTween.Hash(
                                      "z", -0.2f,
                                      "time", 0.2f,
                                      "easetype", iTween.EaseType.easeOutQuad));
                    iTween.RotateTo(card.BattleCardView.GameObject, iTween.Hash(
                                        "rotation", rot,
                                        "time", 0.2f,
                                        "easetype", iTween.EaseType.easeOutQuad));
                })
            ));

            Register(InstantVfx.Create(() => {
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SUMMON_LANDING);
            }));

            Register(InstantVfx.Create(() => {
                var pos = cardFinalGlobalPosition;
                // The landing effect starts 0.02 below the card's final position.
                pos.y -= 0.02f;
                GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_CARD_LANDING_1, pos);
            }));

            Register(SequentialVfxPlayer.Create(
                         card.BattleCardView.m_BattleCamera.ShakeComplete()
                     ));

            Register(InstantVfx.Create(() => {
            }));
            Register(WaitVfx.Create(0.1f));
            Register(new FallToGroundVfx(card.BattleCardView.GameObject));

            Register(WaitVfx.Create(0.3f)); //カードの重なり待ち

            // Waits for the wait time given by the card's evolve voice before rearranging the
            // board.
            Register(WaitVfx.Create(
                card.BattleCardView.VoiceInfo.GetEvolutionVoice().WaitTime));

            Register(card.SelfBattlePlayer.BattleView.InPlayView.OneTimeRearrangeInplay(0.1f));

            Register(WaitVfx.Create(0.1f));

            Register(InstantVfx.Create(() => {
                // The last step releases the lock taken at construction.
                ToggleTouchable(true);
            }));
        }

        /// <summary>
        /// If on is true and a block exists, it is ended and cleared; otherwise, if no block
        /// exists, a new one is created and queued immediately. Turn-end button, menu and log
        /// button are changed only during the local player's own turn.
        /// </summary>
        void ToggleTouchable(bool on)
        {
            var mgr = BattleManagerBase.GetIns();
            var view = BattleManagerBase.GetIns().BattlePlayer.PlayerBattleView;

            if (on && _canNotTouchCardVfx != null)
            {
                _canNotTouchCardVfx.End(false);
                _canNotTouchCardVfx = null;
            }
            else if (_canNotTouchCardVfx == null)
            {
                _canNotTouchCardVfx = new CanNotTouchCardVfx(true, /*hideOnEnd=*/false);
                mgr.VfxMgr.RegisterImmediateVfx(_canNotTouchCardVfx);
            }

            if (mgr.BattlePlayer.IsSelfTurn)
            {
                if (on) {
                    view.ShowTurnEndButton(true);
                    mgr.BattleUIContainer.EnableMenu();
                    Wizard.Battle.UI.BattleLogManager.GetInstance().EnableButton();
                } else {
                    view.TurnEndButtonUI.HideBtn();
                    mgr.BattleUIContainer.DisableMenu();
                    Wizard.Battle.UI.BattleLogManager.GetInstance().DisableButton();
                }
            }
        }
    }
}
