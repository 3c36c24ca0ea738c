/*
 * Builds the presentation sequences for the battle openings and for the opponent's drawn cards,
 * and defines the parallel player that they are built from. The opening classes register their
 * steps in order. They first wait for both sides' character resources, and only then register the
 * visual and voice steps. The opponent draw classes are SequentialVfxPlayer subclasses that queue
 * all their steps in the constructor. They mix InstantVfx callbacks, waits and nested
 * ParallelVfxPlayer groups, and many of them skip or change work in recovery, watch-battle or
 * admin-watch mode. ParallelVfxPlayer starts every registered child together and only counts as
 * finished once each child has finished.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace Wizard.Battle.View.Vfx
{
    public class MidBattleOpeningVfx : OpeningVfx
    {
        public MidBattleOpeningVfx(BackGroundBase backGround) : base(backGround)
        {

        }

        public override void RegisterOpeningVfx(ClassBattleCardBase playerClass, ClassBattleCardBase enemyClass)
        {
            var playerSkinId = GameMgr.GetIns().GetDataMgr().GetPlayerSkinId();
            // ToString("00") pads the id to at least two digits, so skin 7 becomes "07" and skin
            // 12 stays "12". That padded text is the asset name passed to GetAssetTypePath.
            var voicePrefix = playerSkinId.ToString("00");
            var enemyDefaultId = GameMgr.GetIns().GetDataMgr().GetEnemySkinId();
            var enemyVoicePrefix = enemyDefaultId.ToString("00");
            //로딩 대기 필요 있는 것은 여기서 로딩해 주기.
            Register(new WaitLoadResourceVfx(
                     Cute.Toolbox.ResourcesManager.GetAssetTypePath(voicePrefix, Cute.ResourcesManager.AssetLoadPathType.ClassCharaBase, false)));
            // The enemy's load wait is registered right after the player's. Both are queued ahead
            // of the fade, BGM and versus steps.
            Register(new WaitLoadResourceVfx(
                     Cute.Toolbox.ResourcesManager.GetAssetTypePath(enemyVoicePrefix, Cute.ResourcesManager.AssetLoadPathType.ClassCharaBase, false)));

            // The fade and the BGM start are separate instant steps, registered before the versus
            // group.
            Register(InstantVfx.Create(() =>
            {
                UIManager.GetInstance().CreatFadeOpen(null);
            }));
            Register(InstantVfx.Create(() =>
            {
                _backGround.PlayBgm();
        }));
            // Two branches run side by side. One plays the versus animation and then the character
            // panel. The other waits VOICE_WAIT_TIME and then plays the class voices, so the voice
            // timing does not depend on the versus animation's length.
            Register(ParallelVfxPlayer.Create(
                SequentialVfxPlayer.Create(new OpeningVersusVfx(), new OpeningShowCharacterPanelVfx()),
                SequentialVfxPlayer.Create(WaitVfx.Create(VOICE_WAIT_TIME), new OpeningVoiceVfx(playerClass, enemyClass))
            ));
        }
    }

    /// <summary>
    /// Waits for the same two character resources, then registers only the recovery character
    /// panel. There is no fade, BGM, versus animation or voice.
    /// </summary>
    public class RecoveryOpeningBeforeMulliganVfx : OpeningVfx
    {
        public RecoveryOpeningBeforeMulliganVfx(BackGroundBase backGround) : base(backGround)
        {

        }

        public override void RegisterOpeningVfx(ClassBattleCardBase playerClass, ClassBattleCardBase enemyClass)
        {
            var playerSkinId = GameMgr.GetIns().GetDataMgr().GetPlayerSkinId();
            var voicePrefix = playerSkinId.ToString("00");
            var enemyDefaultId = GameMgr.GetIns().GetDataMgr().GetEnemySkinId();
            var enemyVoicePrefix = enemyDefaultId.ToString("00");

            //로딩 대기 필요할때 여기서 로딩대기
            Register(new WaitLoadResourceVfx(
                     Cute.Toolbox.ResourcesManager.GetAssetTypePath(voicePrefix, Cute.ResourcesManager.AssetLoadPathType.ClassCharaBase, false)));
            Register(new WaitLoadResourceVfx(
                     Cute.Toolbox.ResourcesManager.GetAssetTypePath(enemyVoicePrefix, Cute.ResourcesManager.AssetLoadPathType.ClassCharaBase, false)));
            Register(new RecoveryOpeningShowCharacterPanelVfx());
        }
    }

    /// <summary>
    /// 상대의 드로우 카드를 패에 추가하는 연출
    /// </summary>
    public class OpponentDrawCardToHandVfx : SequentialVfxPlayer
    {
        /// <summary>
        /// Local rotation that MoveOpenCenter tweens each card to.
        /// </summary>
        private static readonly Vector3 CARD_ROTATION = new Vector3(-10f, 0f, 0f);

        private const float CARD_OPEN_WAIT_TIME = 0.3f;
        private const float CARD_SORT_OFFSET = 220f;
        private const float FIRST_CARD_POSITION_X = 180f;
        private const float CARD_POSITION_Y = 50f;
        private const float CARD_POSITION_Z = -50f;
        private const float CARD_MOVE_TIME = 0.2f;

        public OpponentDrawCardToHandVfx(IEnumerable<BattleCardBase> drawnCards, float inHandTime, bool isOpenDrawSkill = false)
        {
            var firstCard = drawnCards.FirstOrDefault();
            // With no drawn cards the constructor returns early and registers nothing, so the vfx
            // has no steps.
            if (firstCard == null) return;


            // The owner of the first card is used for every card, and the cast requires that owner
            // to be a BattleEnemy.
            var battleEnemy = (BattleEnemy)firstCard.SelfBattlePlayer;

            // Collects the per-card hand moves and hand destructions so they all play together as
            // one step.
            var addCardToHandVfx = ParallelVfxPlayer.Create();

            foreach (var card in drawnCards)
            {
                var drawCard = card;

                // Only cards that are still in the enemy's hand list are moved into the hand view.
                // Any other drawn card gets its DestroyInHand vfx instead.
                if (battleEnemy.HandCardList.Any(c => c == drawCard))
                {
                    addCardToHandVfx.Register(InstantVfx.Create(() =>
                    {
                        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SET_CARD_TO_HAND);
                        // Removal from the in-play view uses a fixed 0.1 s, while the hand
                        // insertion uses inHandTime. The card view is attached to HandControl
                        // after it has been added to the hand view.
                        battleEnemy.BattleEnemyView.InPlayView.RemoveCardFromView(drawCard.BattleCardView, 0.1f);
                        battleEnemy.BattleView.HandView.AddCardToView(drawCard.BattleCardView, inHandTime);

                        battleEnemy.HandControl.AttachCardView(drawCard.BattleCardView);
                    }));

                    // This block runs immediately during construction, not when the vfx plays.
                    // Outside watch battles it disables the attack, life and cost labels and hides
                    // the card detail.
                    if (GameMgr.GetIns().IsWatchBattle == false)
                    {
                        var cardTemplate = drawCard.BattleCardView.CardTemplate;
                        if (cardTemplate != null && cardTemplate.NormalAtkLabelTemp != null &&
                            cardTemplate.NormalLifeLabelTemp != null && cardTemplate.NormalCostLabelTemp)
                        {
                            cardTemplate.NormalAtkLabelTemp.enabled = false;
                            cardTemplate.NormalLifeLabelTemp.enabled = false;
                            cardTemplate.NormalCostLabelTemp.enabled = false;
                            cardTemplate.HideOrShowCardDetail(false);
                        }
                    }

                    addCardToHandVfx.Register(drawCard.BattleCardView.ShowHandCardInfo(false));
                }
                else
                {
                    addCardToHandVfx.Register(drawCard.DestroyInHand());
                }
            }

            // In admin watch mode, an extra step in the same parallel group re-sorts the hand's
            // effects by hand state. The cast requires the hand view to be an EnemyHandView.
            if (GameMgr.GetIns().IsAdminWatch)
            {
                EnemyHandView handView = (EnemyHandView)battleEnemy.BattleView.HandView;
                addCardToHandVfx.Register(InstantVfx.Create(() =>
                {
                    handView.SetEffectSortingOrderByHandState();
                }));
            }

            // For open-draw skills, every card's reveal is queued before the hand move. A 0.3 s
            // wait follows the last reveal.
            if (isOpenDrawSkill)
            {
                foreach (var card in drawnCards)
                {
                    if (card.BattleCardView != null)
                    {
                        // Atk and Life are pushed back to the view from CardInfo right before the
                        // reveal. A card without a view skips this refresh but still gets its
                        // OpenDrawSkillVfx.
                        Register(InstantVfx.Create(() =>
                        {
                            // 원래 카드 창조 시 하고 있던 카드 번호 초기화 업데이트
                            card.BattleCardView.UpdateOffence(card.BattleCardView.CardInfo.Atk);
                            card.BattleCardView.UpdateLife(card.BattleCardView.CardInfo.Life);
                        }));
                    }
                    Register(new OpenDrawSkillVfx(card.BattleCardView, card.IsLegend));
                }
                Register(WaitVfx.Create(CARD_OPEN_WAIT_TIME));
            }

            Register(addCardToHandVfx);

            // Waiting inHandTime, the same duration given to AddCardToView, delays clearing the
            // draw flag until the hand insertion time has passed.
            Register(WaitVfx.Create(inHandTime));
            Register(InstantVfx.Create(() =>
            {
                foreach (var card in drawnCards)
                {
                    card.SetOnDraw(false);
                }

            }));

            Register(HandViewBase.CreateHideCardMeshesVfx(drawnCards));

            // For a non-player owner, the method returns early and skips the cost update and the
            // hand shuffle when one drawn card has an OnWhenDraw skill and any drawn card has a
            // SkillPreprocessOpenCard preprocess. These can be the same card or two different
            // cards.
            if (!firstCard.SelfBattlePlayer.IsPlayer)
            {
                var hasRotationalDrawSkill = drawnCards.Any(c => c.Skills.Any(s => (s.OnWhenDraw > 0)));
                var hasNewcomerChangeSkill = drawnCards.Any(c => c.Skills.Any(s => s.PreprocessList.Any(p => p is SkillPreprocessOpenCard)));
                if (hasRotationalDrawSkill && hasNewcomerChangeSkill)
                {
                    return;
                }
            }

            // 관람(어드민) 모드는 패의 코스트 미니 카드 표시
            if (GameMgr.GetIns().IsWatchBattle)
            {
                // The cost update is queued only in watch battles, and it comes before the
                // shuffle.
                Register(battleEnemy.UpdateHandCardsCost(true));
            }
            Register(battleEnemy.BattleView.HandView.ShuffleHand());

        }

        /// <summary>
        /// Returns a parallel group that tweens the given cards to a row spaced CARD_SORT_OFFSET
        /// apart. The group is not registered on this instance.
        /// </summary>
        public VfxBase MoveOpenCenter(IEnumerable<BattleCardBase> drawCards)
        {
            var parallelVfxPlayer = ParallelVfxPlayer.Create();
            var count = 0;
            // Count() walks the enumerable each time it is called. (n - 1) / 2 is integer
            // division. For 2 cards the start is -110, giving -110 and 110. For 4 cards the start
            // is -110 - 220 = -330, giving -330, -110, 110 and 330. For 3 cards the start is -220
            // - 220 = -440, giving -440, -220 and 0.
            var firstCardPositionX = drawCards.Count() % 2 == 1
                ? CARD_SORT_OFFSET * -1
                : CARD_SORT_OFFSET / 2 * -1;
            firstCardPositionX += (CARD_SORT_OFFSET * -1) * ((drawCards.Count() - 1) / 2);

            foreach (var card in drawCards)
            {
                // The object and its target position are captured per card, so each instant step
                // tweens its own card. Movement and rotation both take CARD_MOVE_TIME with
                // easeOutCirc.
                var cardObject = card.BattleCardView.GameObject;
                var position = new Vector3(firstCardPositionX + count * CARD_SORT_OFFSET, CARD_POSITION_Y,
                    CARD_POSITION_Z);
                parallelVfxPlayer.Register(InstantVfx.Create(() =>
                {
                    iTween.MoveTo(cardObject, iTween.Hash(
                        "position", position,
                        "time", CARD_MOVE_TIME,
                        "islocal", true,
                        "easetype", iTween.EaseType.easeOutCirc
                    ));
                    iTween.RotateTo(cardObject, iTween.Hash(
                        "rotation", CARD_ROTATION,
                        "time", CARD_MOVE_TIME,
                        "islocal", true,
                        "easetype", iTween.EaseType.easeOutCirc
                    ));
                }));
                count += 1;
            }

            return parallelVfxPlayer;
        }
    }

    /// <summary>
    /// Moves the opponent's drawn cards out to a spread row, then clears each card's draw flag.
    /// </summary>
    public class OpponentDrawCardVfx : SequentialVfxPlayer
    {
        private const float MAX_Z_POSITION_MULTIPLIER = 7f;

        private bool _isOpen;

        public OpponentDrawCardVfx(IEnumerable<BattleCardBase> drawCards, bool isOpen = false)
        {
            // _isOpen is stored before the recovery check. In recovery no steps are registered at
            // all.
            _isOpen = isOpen;
            if (BattleManagerBase.GetIns().IsRecovery) return;

            // In watch battles, Atk and Life are refreshed from CardInfo at construction time,
            // before any step plays.
            if (GameMgr.GetIns().IsWatchBattle)
            {
                foreach (var card in drawCards)
                {
                    // 원래 카드 창조 시 하고 있던 카드 번호 초기화 업데이트
                    card.BattleCardView.UpdateOffence(card.BattleCardView.CardInfo.Atk);
                    card.BattleCardView.UpdateLife(card.BattleCardView.CardInfo.Life);
                }
            }

            Register(MoveSpinVfx(drawCards));
            Register(InstantVfx.Create(() =>
            {
                foreach (var card in drawCards)
                {
                    card.SetOnDraw(false);
                }
            }));
        }

        /// <summary>
        /// Builds one Draw vfx per card, all played together, with x positions centred on zero.
        /// With the default width of 800 and 2 cards, the scale factor is 0.5 + 0.2 = 0.7, so x =
        /// (0 + 200 - 400) × 0.7 = -140 and (400 + 200 - 400) × 0.7 = 140. A single card sits at 0.
        /// </summary>
        private VfxBase MoveSpinVfx(IEnumerable<BattleCardBase> drawCards)
        {
            var parallelVfx = ParallelVfxPlayer.Create();

            var cardsCount = drawCards.Count();

            var cardMoveWidth = 800f;
            var zPos = 0f;
            var yPos = 0f;

            var cardsList = drawCards.ToList();

            bool isWatch = GameMgr.GetIns().IsAdminWatch;
            // Admin watch switches to small screen-relative values. A 16:9 screen gives a width of
            // 1.78 × 0.9 ≈ 1.6. For 3 cards z = 3 × 0.15 - 1.3 = -0.85 and y = 3 × 0.02 - 0.15 =
            // -0.09. A single card uses z = -0.7. The z multiplier is capped at 7 cards.
            if (isWatch)
            {
                cardMoveWidth = Screen.width / (float)Screen.height * 0.9f;
                zPos = cardsCount > 1 ? Mathf.Min(cardsCount, MAX_Z_POSITION_MULTIPLIER) * 0.15f - 1.3f : -0.7f;
                yPos = cardsCount * 0.02f - 0.15f;
            }
            
            for (var i = 0; i < cardsCount; ++i)
            {
                // The name label is hidden when the step plays, except in admin watch or when the
                // draw is open.
                if (!isWatch && !_isOpen)
                {
                    var drawCard = cardsList[i];
                    parallelVfx.Register(InstantVfx.Create(() =>
                    {
                        drawCard.BattleCardView.CardTemplate.HideNameLabel();
                    }));
                }

                var xPos = (cardMoveWidth / cardsCount * i
                            + cardMoveWidth / cardsCount * 0.5f
                            - cardMoveWidth * 0.5f
                           ) * (0.5f + cardsCount * 0.1f);
                parallelVfx.Register(cardsList[i].Draw(new Vector3(xPos, yPos, zPos)));
            }

            return parallelVfx;
        }
    }

    /// <summary>
    /// 상대 마리건의 드로우 연출
    /// </summary>
    public class OpponentMulliganDrawCardVfx : SequentialVfxPlayer
    {
        private static readonly Vector3 CARD_ROTATION = new Vector3(10f, -180f, 0f);

        private const float CARD_SORT_OFFSET = 220f;
        private const float FIRST_CARD_POSITION_X = 180f;
        private const float CARD_POSITION_Y = 500f;
        private const float CARD_POSITION_Z = -50f;

        /// <summary>
        /// The steps run in this order: hide the meshes, reset the cards at the deck holder, tween
        /// them into the row, then clear the draw flags. The reset happens at play time, not at
        /// construction.
        /// </summary>
        public OpponentMulliganDrawCardVfx(IEnumerable<BattleCardBase> drawCards)
        {
            Register(HandViewBase.CreateHideCardMeshesVfx(drawCards));

            // 드로우할 카드를 준비하기
            Register(InstantVfx.Create(() =>
            {
                CardDrawPrepare(drawCards);
            }));

            Register(MoveSpinVfx(drawCards));
            Register(InstantVfx.Create(() =>
            {
                foreach (var card in drawCards)
                {
                    card.SetOnDraw(false);
                }
            }));
        }

        // 드로우할 카드를 준비하기
        private void CardDrawPrepare(IEnumerable<BattleCardBase> drawCards)
        {
            foreach (var card in drawCards)
            {
                // Each card is deactivated while it is repositioned, and MoveSpinVfx activates it
                // again. The reset moves it to the ECardHolder local position with a 180° Y world
                // rotation.
                card.BattleCardView.GameObject.SetActive(false);
                // CardTemplate의 CardWrapObj가 비활성화 되어있을 경우를 대비
                card.BattleCardView.GameObject.GetComponent<CardTemplate>().CardWrapObjTemp.SetActive(true);

                // 처음 전부 똑같은 상태로 카드 덱에서 빼내기
                card.BattleCardView.GameObject.transform.localPosition = BattleManagerBase.GetIns().ECardHolder.transform.localPosition;
                card.BattleCardView.GameObject.transform.rotation = Quaternion.Euler(new Vector3(0f, 180f, 0f));
            }
        }

        private VfxBase MoveSpinVfx(IEnumerable<BattleCardBase> drawCards)
        {
            var parallelVfx = ParallelVfxPlayer.Create();
            var count = 0;
            foreach (var card in drawCards)
            {
                // Cards line up from x 180 in steps of 220: 180, 400, 620 and so on, all at y 500.
                var position = new Vector3(FIRST_CARD_POSITION_X + count * CARD_SORT_OFFSET, CARD_POSITION_Y,
                    CARD_POSITION_Z);
                var cardObject = card.BattleCardView.GameObject;
                parallelVfx.Register(InstantVfx.Create(() =>
                {
                    cardObject.SetActive(true);
                    // In recovery the card snaps straight to its position and rotation. Otherwise
                    // it tweens there over 0.4 s.
                    if (BattleManagerBase.GetIns().IsRecovery)
                    {
                        cardObject.transform.localPosition = position;
                        cardObject.transform.localRotation = Quaternion.Euler(CARD_ROTATION);
                    }
                    else
                    {
                        iTween.MoveTo(cardObject, iTween.Hash(
                            "position", position,
                            "time", 0.4f,
                            "islocal", true,
                            "easetype", iTween.EaseType.easeOutCirc
                        ));
                        iTween.RotateTo(cardObject, iTween.Hash(
                            "rotation", CARD_ROTATION,
                            "time", 0.4f,
                            "islocal", true,
                            "easetype", iTween.EaseType.easeOutCirc
                        ));
                    }
                }));
                count += 1;
            }
            return parallelVfx;
        }
    }

    public class ParallelVfxPlayer : VfxBase
    {
        /// <summary>
        /// All() on an empty list is true, so a player with no children counts as finished at once.
        /// </summary>
        public override bool IsEnd
        {
            get { return _vfxList.All(v => v.IsEnd); }
        }
        
        /// <summary>
        /// Limits the null-registration log to the first occurrence per instance.
        /// </summary>
        private bool isVfxNullError;

        private readonly List<VfxBase> _vfxList = new List<VfxBase>();

        protected ParallelVfxPlayer()
        {
        }

        protected ParallelVfxPlayer(IEnumerable<VfxBase> vfxCollection)
        {
            foreach (var vfx in vfxCollection)
            {
                Register(vfx);
            }
        }

        protected ParallelVfxPlayer(params VfxBase[] vfxCollection)
        {
            foreach (var vfx in vfxCollection)
            {
                Register(vfx);
            }
        }

        /// <summary>
        /// Children that have already ended are no longer updated. Each update they are handed to
        /// VfxMgr.CheckAndAddEffectVfxList instead, and every other child gets the same dt.
        /// </summary>
        public override void Update(float dt, List<IEffectVfx> effectVfxList)
        {
            base.Update(dt, effectVfxList);
            foreach (var vfx in _vfxList)
            {
                if (vfx.IsEnd)
                {
                    VfxMgr.CheckAndAddEffectVfxList(vfx, effectVfxList);
                    continue;
                }

                vfx.Update(dt, effectVfxList);
            }
        }

        public override void Play()
        {
            base.Play();
            // Children are started in registration order, all within this single call.
            foreach (var vfx in _vfxList)
            {
                vfx.Play();
            }
        }

        public void Register<T>(T vfx)
            where T : VfxBase
        {
            // A null child is dropped instead of added, so IsEnd and Update never see it.
            if (vfx == null)
            {
                if (!isVfxNullError)
                {
                    isVfxNullError = true;
                    LocalLog.AccumulateTraceLog("CAUTION! ParallelVfxPlayer registered null object.");
                }
                return;
            }
            _vfxList.Add(vfx);
        }

        /// <summary>
        /// Each child is replaced in place by whatever its own Cancel returns. This player itself
        /// is returned.
        /// </summary>
        public override VfxBase Cancel()
        {
            for (var i = 0; i < _vfxList.Count; i++)
            {
                _vfxList[i] = _vfxList[i].Cancel();
            }

            return this;
        }

        public override bool IsVfxNonEmpty()
        {
            foreach (var vfx in _vfxList)
            {
                if (vfx.IsVfxNonEmpty()) { return true; }
            }
            return false;
        }

        /// <summary>
        /// Nested players add their children's names before their own type name. Nesting is
        /// detected by the text of the type name, so a subclass whose name lacks
        /// "ParallelVfxPlayer" or "SequentialVfxPlayer" is listed only by its own name.
        /// </summary>
        public override List<string> GetVfxNames()
        {
            var names = new List<string>();
            foreach (var vfx in _vfxList)
            {
                if (vfx.GetType().ToString().Contains(nameof(ParallelVfxPlayer)))
                {
                    names.AddRange(((ParallelVfxPlayer)vfx).GetVfxNames());
                }
                else if (vfx.GetType().ToString().Contains(nameof(SequentialVfxPlayer)))
                {
                    names.AddRange(((SequentialVfxPlayer)vfx).GetVfxNames());
                }
                names.Add(vfx.GetType().ToString());
            }
            return names;
        }

        /// <summary>
        /// Only children that are parallel or sequential players (subclasses included) contribute,
        /// through their own GetVfxQueue. Leaf children directly in this list are not enqueued.
        /// </summary>
        public Queue<VfxBase> GetVfxQueue()
        {
            var queue = new Queue<VfxBase>();
            if (this == null) return queue;

            foreach (var vfx in _vfxList)
            {
                if (vfx is ParallelVfxPlayer)
                {
                    foreach (var vfx2 in ((ParallelVfxPlayer)vfx).GetVfxQueue())
                    {
                        queue.Enqueue(vfx2);
                    }
                }
                else if (vfx is SequentialVfxPlayer)
                {
                    foreach (var vfx2 in ((SequentialVfxPlayer)vfx).GetVfxQueue())
                    {
                        queue.Enqueue(vfx2);
                    }
                }
            }

            return queue;
        }

        public static ParallelVfxPlayer Create(IEnumerable<VfxBase> vfxCollection)
        {
            return new ParallelVfxPlayer(vfxCollection);
        }

        public static ParallelVfxPlayer Create(params VfxBase[] vfxCollection)
        {
            return new ParallelVfxPlayer(vfxCollection);
        }

        /// <summary>
        /// Returns the live list itself, so any change a caller makes to it changes this player.
        /// </summary>
        public List<VfxBase> GetVfxList()
        {
            return _vfxList;
        }
    }
}
