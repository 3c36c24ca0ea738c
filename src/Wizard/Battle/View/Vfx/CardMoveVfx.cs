/*
 * Animates dragging a card. StartCardMoveVfx turns on the drag effect and sounds and marks the
 * card as moving. CardMoveVfx runs for each target position: it eases and tilts the card toward
 * that position, moves the effect and sets the slide sound's speed. StopCardMoveVfx puts the card
 * back and undoes the start. The three share the card's move flag, the player's CardMoveEffect
 * object and the looping SYS_DRAG_SLIDE sound, so a drag runs Start, then moves, then Stop.
 */
using UnityEngine;

namespace Wizard.Battle.View.Vfx
{
    /// <summary>
    /// カードを動かす演出を開始する。
    /// </summary>
    public class StartCardMoveVfx : VfxBase
    {
        readonly BattleCardBase _card;
        readonly BattlePlayer _battlePlayer;
        readonly bool _isEffectAndSoundOn;

        /// <summary>
        /// Z offset of the drag effect from the card; CardMoveVfx adds the same value while the
        /// card moves.
        /// </summary>
        public const float EFFECT_POS_Z = 0.025f;

        public StartCardMoveVfx(BattleCardBase targetCard, BattlePlayer battlePlayer, bool isEffectAndSoundOn)
        {
            _card = targetCard;
            _battlePlayer = battlePlayer;
            _isEffectAndSoundOn = isEffectAndSoundOn;
        }

        public override void Play()
        {
            //エフェクト開始
            StartMoveEffect();
            //エフェクトの表示・非表示切替
            ChangeMoveEffectVisibility();
            //サウンド開始
            StartMoveSound();
            //カードにかかっているサモアタエフェクト削除
            SummonAttackEffectOff();
            //カードにカード移動中フラグを設定
            _card.SetOnMove(true);
            //移動エフェクトの位置補正
            GameObject cardMoveEffect = _battlePlayer.PlayerBattleView.CardMoveEffect;
            // Places the effect at the card's world position plus 0.025 on z, so a card at z 0.1
            // puts the effect at 0.125. Skipped if the view has no effect object.
            if (cardMoveEffect != null)
            {
                Vector3 effectPos = _card.BattleCardView.GameObject.transform.position;
                effectPos.z += EFFECT_POS_Z;
                cardMoveEffect.transform.position = effectPos;
            }
            IsEnd = true;
        }

        /// <summary>
        /// カードのサモアタエフェクトをOffにする
        /// </summary>
        void SummonAttackEffectOff()
        {
            // Passes true to UpdateHandCardsPlayability; CemeteryChangeVfx passes false.
            _battlePlayer.UpdateHandCardsPlayability(true);
        }

        /// <summary>
        /// カード移動エフェクト開始
        /// </summary>
        void StartMoveEffect()
        {
            _battlePlayer.PlayerBattleView.CardMoveEffectSwitch(true);
        }

        /// <summary>
        /// モードに応じて移動エフェクトの表示・非表示切替
        /// </summary>
        void ChangeMoveEffectVisibility()
        {
            _battlePlayer.PlayerBattleView.HideModeEffect(_isEffectAndSoundOn);
        }

        /// <summary>
        /// カード移動サウンド開始
        /// </summary>
        void StartMoveSound()
        {
            SoundMgr soundMgr = GameMgr.GetIns().GetSoundMgr();
            // The pick-up sound always plays. The looping slide sound starts only when effect and
            // sound are on, and CardMoveVfx then adjusts its Speed.
            soundMgr.PlaySe( Se.TYPE.SYS_DRAG_CARD );
            if (_isEffectAndSoundOn)
            {
                soundMgr.PlayLoopSe( Se.TYPE.SYS_DRAG_SLIDE );
            }
        }
    }

    
    /// <summary>
    /// カードを動かす演出を行います。
    /// </summary>
    public class CardMoveVfx : VfxBase
    {
        /// <summary>
        /// Tilt is 100 degrees per unit of offset, clamped to plus or minus 15 degrees on each
        /// axis.
        /// </summary>
        const float CARD_ROT_X_COEFFICIENT = 100;
        const float CARD_ROT_Y_COEFFICIENT = -100;
        const float CARD_ROT_X_MIN = -15;
        const float CARD_ROT_X_MAX = 15;
        const float CARD_ROT_Y_MIN = -15;
        const float CARD_ROT_Y_MAX = 15;

        readonly IBattleCardView _cardView;
        Vector3 _pos;
        // 前回の移動エフェクト位置データ
        Vector3 oldPoint = new Vector3();

        public CardMoveVfx(IBattleCardView targetCardView, Vector3 pos)
        {
            _cardView = targetCardView;
            _pos = pos;
        }

        public override void Play()
        {
            //カード移動演出
            Transform card_transform = _cardView.GameObject.transform;
            Vector3 direction = _pos - card_transform.position;

            // For example, offset (0.05, -0.2) gives rot_X -20, clamped to -15, and rot_Y -5. The
            // card then moves half the offset, so repeated calls approach _pos without reaching
            // it.
            float rot_X = Mathf.Clamp(direction.y * CARD_ROT_X_COEFFICIENT, CARD_ROT_X_MIN, CARD_ROT_X_MAX);
            float rot_Y = Mathf.Clamp(direction.x * CARD_ROT_Y_COEFFICIENT, CARD_ROT_Y_MIN, CARD_ROT_Y_MAX);

            // Sets world rotation, while StopCardMoveVfx restores localRotation.
            card_transform.rotation = Quaternion.Euler(rot_X, rot_Y, 0);
            card_transform.position += (direction * 0.5f);

            //移動エフェクトの再生
            GameObject cardMoveEffect = ((BattlePlayer)((BattleCardBase)_cardView.CardInfo).SelfBattlePlayer).PlayerBattleView.CardMoveEffect;
            // The casts above require the card info to be a BattleCardBase whose player is a
            // BattlePlayer. The effect's previous local position is saved before it jumps to _pos
            // x and y. Its z is the card's new world z plus EFFECT_POS_Z.
            if (cardMoveEffect != null)
            {
                oldPoint = cardMoveEffect.transform.localPosition;

                float d = (_cardView.GameObject.transform.position.z + StartCardMoveVfx.EFFECT_POS_Z); //カードを移動中は移動エフェクトzposを加算

                cardMoveEffect.transform.localPosition = new Vector3(_pos.x, _pos.y, d); //カードと一緒に移動                
            }

            //移動サウンドの再生
            //カード移動移動量
            float dist = Vector2.Distance(oldPoint, _pos) ;
            // dist compares x and y only. Speed reaches 1 at a step of 0.1, and a step of 0.04
            // gives 0.4. Without an effect object, oldPoint keeps its initial (0,0,0), so dist is
            // measured from the origin.
            float speed = Mathf.Min(1f, dist * 10);

            SoundMgr soundMgr = GameMgr.GetIns().GetSoundMgr();
            //移動量を基にAISACに送る値を変える
            soundMgr.SetAisac(Se.TYPE.SYS_DRAG_SLIDE, "Speed", speed);

            IsEnd = true;
        }
    }

    /// <summary>
    /// カードを動かす演出を終了する。
    /// </summary>
    public class StopCardMoveVfx : VfxBase
    {
        BattleCardBase m_card;
        Vector3 m_pos;
        Quaternion m_rot;

        public StopCardMoveVfx(BattleCardBase targetCard, Vector3 BasePos, Quaternion BaseRot)
        {
            m_card = targetCard;
            m_pos = BasePos;
            m_rot = BaseRot;
        }

        public override void Play()
        {
            //カードを手札の位置に戻す
            CardBackToHand();
            //エフェクト停止
            StopMoveEffect();
            //サウンド停止
            StopMoveSound();
            //カード移動中フラグを解除
            m_card.SetOnMove(false);
            IsEnd = true;
        }

        /// <summary>
        /// カードを元の位置と向きに戻す
        /// </summary>
        void CardBackToHand()
        {
            // BasePos and BaseRot are applied to the local transform, so they must be local
            // values.
            m_card.BattleCardView.GameObject.transform.localPosition = m_pos;
            m_card.BattleCardView.GameObject.transform.localRotation = m_rot;
        }

        /// <summary>
        /// カード移動サウンド停止
        /// </summary>
        void StopMoveSound()
        {
            GameMgr.GetIns().GetSoundMgr().StopSe(Se.TYPE.SYS_DRAG_SLIDE, 0f);
        }

        /// <summary>
        /// カード移動エフェクト停止
        /// </summary>
        void StopMoveEffect()
        {
            // Switches off the effect of the battle manager's BattlePlayer, not of m_card's own
            // player, unlike the start step, which uses the player it was given.
            BattleManagerBase.GetIns().BattlePlayer.PlayerBattleView.CardMoveEffectSwitch(false);
        }
    }
}
