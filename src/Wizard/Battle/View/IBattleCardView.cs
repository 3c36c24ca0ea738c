/*
 * Declares the view of one battle card that battle code works through: the game object and
 * collider used for touch, the card, voice and player info it shows, child objects attached by
 * name, and the labels, icons and frame effects that follow the card's stats. Members returning
 * VfxBase hand back an effect for the caller, which can be registered in a sequence the way
 * EvolutionTouchProcessor.End registers its own.
 */
using System;
using UnityEngine;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.View
{
    /// <summary>
    /// The view of one battle card: its object, labels, icons, frame effects and voice.
    /// </summary>
    public interface IBattleCardView
    {
        bool playVoiceOnDeath { get; set; }
        bool areArrowsForcedOff { get; set; }
        bool isHiddenFromHandView { get; set; }
        bool isHiddenFromInPlayView { get; set; }
        bool isHideFrameEffect { get; set; }
        bool IsLoadResorces { get; }
        IReadOnlyBattleCardInfo CardInfo { get; }
        BattlePlayerReadOnlyInfoPair PlayerInfoPair { get; }
        IReadOnlyVoiceInfo VoiceInfo { get; }
        /// <summary>
        /// EvolutionTouchProcessor compares this object by reference to find the touched card and
        /// drops null objects from the touch test, so a card whose view has no object can't be
        /// picked there.
        /// </summary>
        GameObject GameObject { get; }
        GameObject CardWrapObject { get; }
        Transform Transform { get; }
        CardTemplate CardTemplate { get; }
        BoxCollider Collider { get; }
        BattleCardIconAnimations BattleCardIconAnimations { get; }
        Func<bool> GetIsOnMove { get; }
        bool IsNullView { get; }
        Vector3 ForecastIconPosition { get; }
        Vector3 ForecastIconScale { get; }
        float OriginalRootYPosition { get; }
        bool InPlayModelActive { get; set; }
        BattleCardView.AttackTargetSelectInfo _attackTargetSelectInfo { get; set; }
        BackGroundBase m_BackGround { get; }
        BattleCamera m_BattleCamera { get; }
        bool _hasCardEnteredPlayQueue { get; set; }
        bool _isCardQueuedToBePlayed { get; set; }
        GameObject _handParameterInfo { get; }
        GameObject _attackFinished { get; }
        HandParameter HandParam { get; }
        Coroutine _inPlayRearrangeCoroutine { get; set; }
        InPlayCardFrameEffectControl _inPlayFrameEffect { get; set; }
        Coroutine _waitUntilCardIsInQueueCoroutine { get; set; }
        void InitializeAttachedObjectDictionary();
        void InitializeVoiceInfo(int cardID);
        void SetupIconAnimations(BattleCardBase card, SkillCollectionBase skills);
        VfxBase LoadResource();
        VfxBase LoadChoiceTransformCardsResources(BattleCardBase card);
        void ResetTemplate();
        bool HasChild(string objectName);
        GameObject GetChild(string objectName);
        /// <summary>
        /// Children are keyed by objectName, so HasChild, GetChild, DetachChild and DestroyChild
        /// must use the same name given here; isDestoryEarlierAttached is false unless passed.
        /// </summary>
        void AttachChild(string objectName, GameObject gameObject, bool isDestoryEarlierAttached = false);
        /// <summary>
        /// Takes the same name keys as AttachChild, which HasReservedAttachChild then checks.
        /// </summary>
        void ReserveAttachChild(string objectName);
        bool HasReservedAttachChild(string objectName);
        GameObject DetachChild(string objectName);
        void DestroyChild(string objectName);
        VfxBase UnloadResource();
        void UpdateMovability();
        void HideCanPlayEffect();
        void ShowInHandFrameEffect(bool enable);
        /// <summary>
        /// The overload with a HandCardFrameEffectType names the kind of frame; the one-argument
        /// form passes none.
        /// </summary>
        void ShowInHandFrameEffect(bool enable, HandCardFrameEffectType type);
        GameObject GetCardMeshGameObject();
        VfxBase ResetCardView(CardParameter baseParameter);
        /// <summary>
        /// isOnField defaults to true and isRecovery to false, so a plain call takes the card to be
        /// on the field and outside recovery.
        /// </summary>
        void UpdateParameterView(int offence, int life, int cost, string name, bool isOnField = true, bool isRecovery = false);
        void UpdateOffence(int offence);
        void UpdateLife(int life);
        /// <summary>
        /// The only update with several defaults: isGenerateInHand and playEffect are true and
        /// isForceUpdate is false unless passed.
        /// </summary>
        void UpdateCost(int cost, bool isGenerateInHand = true, bool playEffect = true, bool isForceUpdate = false);
        void UpdateCostWithoutFixedUse(int cost);
        void InitCostViewAnim();
        void SetCostLabelEnable(bool isEnable);
        void SetNormalLabelEnable(bool isEnable);
        void SetParameterIconEnable(bool isEnable);
        void SetNotCancelColliderEnable(bool isEnable);
        void SetTillingAndOffset(Vector2 tilling, Vector2 offset);
        void SetVoiceFileCueName(string cueName);
        void PlayVoice(string voiceName);
        void StopVoice();
        VfxBase RecoveryInPlay();
        VfxBase RecoveryInHand();
        /// <summary>
        /// isRecovery is false unless given.
        /// </summary>
        VfxBase ShowHandCardInfo(bool isRecovery = false);
        void HideHandCardInfo();
        VfxBase ShowAttackFinished();
        VfxBase ShowAttackFinished(SkillBase skill);
        VfxBase InitializeBattleCardIcon(BattleCardBase card, SkillCollectionBase collection);
        VfxBase UpdateBattleCardIconLabelNumber(BattleCardBase card, SkillCollectionBase collection);
        VfxBase ShowBattleCardIcon();
        VfxBase HideBattleCardIcon();
        VfxBase AddBattleCardIcon(string iconType, string iconFileName);
        /// <summary>
        /// Icons are keyed by the iconType string, so DeleteBattleCardIcon needs the same type that
        /// AddBattleCardIcon used.
        /// </summary>
        VfxBase DeleteBattleCardIcon(string iconType);
        void HideAttackFinished();
        VfxBase LoadEvolveFrameEffect();
        void InitHandParameter();
        void UpdateCostViewStrategy(bool isForceUpdate = false);
        void InitHandParameterIconPos(HandParameter.IconLayout layout);
        void ResetPlayQueueFlags();
        void SetCutInLayerNormalObject();
    }
}
