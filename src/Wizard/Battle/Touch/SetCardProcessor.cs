/*
 * First processor after a card is set from hand. Start prepares the card through
 * OperateMgr.InitSetCard, first building a transform card when the card has an accelerate or
 * crystallize transform. End then picks the processor that takes over, in this order: fusion
 * confirmation dialog, choice skills, transform skills, selectable target skills, and otherwise a
 * direct PlayCardProcessor. End reads the _transformCard and _transformSkills that Start fills in,
 * so Start has to run first. FusionWaitProcessor reuses these fields and this End once its dialog
 * is accepted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cute;
using UnityEngine;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Touch
{
    /// <summary>
    /// カードセット後に出るコンバートカードを選択するプロセッサ
    /// </summary>
    public class SetCardProcessor : ITouchProcessor
    {
        protected readonly Prediction _prediction;
        protected readonly OperateMgr _operateMgr;
        protected readonly BattleManagerBase _battleManager;
        protected readonly BattlePlayer _battlePlayer;
        protected readonly BattleCardBase _actCard;
        /// <summary>
        /// Factory for target selection processors, passed on to FusionWaitProcessor so it can
        /// reach the same branch.
        /// </summary>
        private readonly Func<BattleCardBase, List<BattleCardBase>, List<SkillBase>, bool, SkillTargetSelectTouchProcessor> _getSkillTargetSelectTouchProcessorFunc;

        // コンストラクタで渡しているので_actCard.GetSelectableSkills()やGetExtendedSkill()は使わずこれを使用してください
        protected List<SkillBase> _selectSkills;
        /// <summary>
        /// Card created for an accelerate or crystallize transform; null when the card has none,
        /// which skips the transform branch in End.
        /// </summary>
        protected BattleCardBase _transformCard;
        /// <summary>
        /// The transform card's select-type skills; End routes on whether any is a choice and
        /// whether the list is empty.
        /// </summary>
        protected IEnumerable<SkillBase> _transformSkills;
        /// <summary>
        /// Fixed at construction; while true, End always moves to the fusion dialog before anything
        /// else.
        /// </summary>
        private bool _isConfirmFusion;

        public SetCardProcessor(BattleManagerBase battleMgr, BattleCardBase actCard, List<SkillBase> selectSkills, Prediction prediction, Func<BattleCardBase, List<BattleCardBase>, List<SkillBase>, bool, SkillTargetSelectTouchProcessor> getSkillTargetSelectTouchProcessorFunc)
        {
            _battleManager = battleMgr;
            _battlePlayer = battleMgr.BattlePlayer;
            _operateMgr = battleMgr.OperateMgr;
            _actCard = actCard;
            _prediction = prediction;
            _selectSkills = selectSkills;
            _getSkillTargetSelectTouchProcessorFunc = getSkillTargetSelectTouchProcessorFunc;
            // False for FusionWaitProcessor itself, so its base End never opens the dialog a
            // second time; otherwise it needs the dialog preference on and a fusionable card.
            _isConfirmFusion = !(this is FusionWaitProcessor)
                            && PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.SHOW_FUSION_CARD_PLAY_DIALOG)
                            && actCard.IsFusionable;
        }
        public virtual VfxBase Start()
        {
            var isProduceable = false; // 加速・結晶化がないなら何ポイント払ってもプロデュースできないので無条件でfalse（※将来Prp25のカードの追加が検討されていたら引っ掛かってしまうので、トランスフォームスキルのCSVにて引っ掛からないように要注意）
            // 加速・結晶化
            var accTransformSkill = _actCard.GetAccelerateOrCrystallizeTransformSkill();
            if (accTransformSkill != null)
            {
                // ゴッドナウカードを使える実装へ(transformId++)
                var transformId = accTransformSkill.TransformId + (accTransformSkill.SkillPrm.ownerCard.BaseParameter.IsFoil ? 1 : 0);
                // Example: a TransformId of 10 becomes 11 when the owner card's base parameter is
                // foil.
                _transformCard = _battleManager.CreateTransformCardRegisterVfx(accTransformSkill.SkillPrm.ownerCard, transformId, accTransformSkill.SkillPrm.ownerCard.IsPlayer, null);
                _transformSkills = _transformCard.GetSelectTypeSkill(false, false, false, false);
                // Example: with card cost 5 and a fixed use cost of 3 from the current PP, the
                // card counts as produceable if the cost condition holds.
                isProduceable = _actCard.CheckConditionFixedUseCost(true) && _actCard.CalcFixedUseCost(_actCard.SelfBattlePlayer.Pp, false) < _actCard.Cost;
            }
            var isShowTransformEffect = isProduceable
                && _transformSkills != null && _transformSkills.Count() > 0
                && !_transformSkills.Any(s => s.IsChoiceType); // クリックでプロデュースモードに移行するので、選択が必要なら移行（※将来変えるかも）
            // InitSetCard is told the card has selectable skills only when the fusion dialog is
            // not pending; the last argument passes the confirmation state on.
            return SequentialVfxPlayer.Create(
                     _operateMgr.InitSetCard(_actCard, _battlePlayer.IsSelfTurn, !_isConfirmFusion && _selectSkills.IsNotNullOrEmpty(), false, false, isShowTransformEffect, true, _isConfirmFusion)
               );
        }
        public VfxBase Update(float dt, Camera camera)
        {
            return NullVfx.GetInstance();
        }

        public virtual VfxWith<ITouchProcessor> End()
        {
            ITouchProcessor nextProcessor = null;
            var vfx = SequentialVfxPlayer.Create();
            // Cleared before any branch, so each next processor starts from an empty prediction.
            _prediction.Clear();

            var isSelectable = _selectSkills.IsNotNullOrEmpty();
            var isChoice = _selectSkills.Any(s => s.IsChoiceType);

            // Fusion confirmation comes first, so choice and transform skills wait until
            // FusionWaitProcessor runs this End again.
            if (_isConfirmFusion)
            {
                nextProcessor = new FusionWaitProcessor(_battleManager, _actCard, _selectSkills, _prediction, _getSkillTargetSelectTouchProcessorFunc);
            }
            else if (isChoice)
            {
                nextProcessor = new ChoiceTouchProcessor(_battleManager, _actCard, _prediction, _selectSkills);
            }
            else if (_transformCard != null && _transformSkills != null)
            {
                // Example: transform skills with a choice open a ChoiceTouchProcessor for the
                // transform card; without one they go to target selection; an empty list plays the
                // card directly.
                if (_transformSkills.Any(s => s.IsChoiceType))
                {
                    nextProcessor = new ChoiceTouchProcessor(_battleManager, _actCard, _prediction, _transformSkills.ToList(), false, _transformCard);
                }
                else if (_transformSkills.Count() > 0)
                {
                    nextProcessor = SkillTargetSelectTouchProcessor.Create(
                        _battleManager, _actCard, _transformSkills.ToList(), _prediction, null, false, _transformCard
                    );
                }
                else
                {
                    nextProcessor = new PlayCardProcessor(_battleManager, _actCard, _selectSkills, _prediction);
                }
            }
            else if (isSelectable)
            {
                // Built through the injected factory with no preselected cards.
                nextProcessor = _getSkillTargetSelectTouchProcessorFunc(_actCard, null, _selectSkills, false);
            }
            else
            {
                nextProcessor = new PlayCardProcessor(_battleManager, _actCard, _selectSkills, _prediction);
            }

            // The returned vfx is always empty; only the next processor carries the result.
            return new VfxWith<ITouchProcessor>(vfx, nextProcessor);
        }

        /// <summary>
        /// Always true, so the step ends as soon as the framework checks it.
        /// </summary>
        public virtual bool CheckIsEnd()
        {
            return true;
        }
    }
}
