/*
 * Shared effect builder for a leader (class) card. It turns damage, healing, destruction,
 * retirement, reflection and protection events into effects for the class card view. Damage plays
 * the damage effect, then refreshes the health display, then a panel shake that is empty unless a
 * subclass overrides it. When the damage animation starts, a randomly chosen damage voice, a
 * motion and a face change are queued on the immediate effect manager. Reflection and protection
 * effects act on the "Class" mesh under the card's wrap object, which is found once and then
 * cached.
 */
using System;
using UnityEngine;
using Wizard.Battle.Player.ClassCharacter;

namespace Wizard.Battle.View.Vfx
{
    public abstract class ClassCardVfxCreatorBase : CardVfxCreatorBase
    {
        protected readonly ClassBattleCardViewBase _classBattleCardView;
        protected readonly IBattlePlayerView _battleView;
        /// <summary>
        /// These are the counts of random choices: three for the S damage voices and two for the L
        /// ones. Random.Next excludes its upper bound, so the draws are 0..2 and 0..1.
        /// </summary>
        private const int _maxRandValueS = 3;
        private const int _maxRandValueL = 2;
        private GameObject _leaderFrameMesh;
        private const string _leaderFrameMeshName = "Class";

        private IStatusPanelControl StatusPanelControl
        {
            get
            {
                // The status panel component is fetched on every access rather than cached.
                return _battleView.StatusParentPanel.GetComponent<IStatusPanelControl>();
            }
        }

        private GameObject LeaderFrameMesh
        {
            get
            {
                // The mesh is looked up and cached only once CardWrapObject exists; before that,
                // the property returns null. The Class child must exist under the wrap object, or
                // accessing .gameObject throws.
                if (_leaderFrameMesh == null && _classBattleCardView.CardWrapObject != null)
                {
                    _leaderFrameMesh = _classBattleCardView.CardWrapObject.transform.Find(_leaderFrameMeshName).gameObject;
                }
                return _leaderFrameMesh;
            }
        }

        protected ClassCardVfxCreatorBase(bool isPlayer, ClassBattleCardViewBase battleCardView, IBattlePlayerView battleView, Resource.IBattleResourceMgr resourceMgr)
            : base(isPlayer, battleCardView, resourceMgr)
        {
            _classBattleCardView = battleCardView;
            _battleView = battleView;
        }

        public override VfxBase CreateDamage(int damage, int currentHealth, int maxHealth, int baseHealth, bool isReflectedDamage, bool isSkillDamage)
        {
            // The voice hook is attached before the damage effect is sequenced. The health refresh
            // follows the damage effect, and the shake comes last.
            var damageVfx = CreateDamageVfx(damage, isReflectedDamage);
            SetupDamageVfxEvent(damageVfx);
            return SequentialVfxPlayer.Create(
                damageVfx,
                new RefreshHealthVfx(_battleCardView, currentHealth, maxHealth, baseHealth),
                CreateCharacterPanelShake()
            );
        }

        /// <summary>
        /// One Random instance per creator, shared by every damage event of this leader.
        /// </summary>
        private readonly System.Random _random = new System.Random();

        protected virtual void SetupDamageVfxEvent(DamageVfx vfx)
        {
            vfx.OnStartAnimation += (int damage) =>
            {
                var cardInfo = _classBattleCardView.CardInfo;
                var chara = _classBattleCardView.ClassCharacter;
                var dataMgr = GameMgr.GetIns().GetDataMgr();
                string curVoice = string.Empty;

                // Emotion data comes from the player's or the enemy's table, depending on which
                // side owns the card, and is re-read on each Invoke.
                System.Func<System.Collections.Generic.Dictionary<ClassCharaPrm.EmotionType, Emotion>> getEmotionData = cardInfo.IsPlayer ? new System.Func<System.Collections.Generic.Dictionary<ClassCharaPrm.EmotionType, Emotion>>(dataMgr.GetPlayerEmotionData) : dataMgr.GetEnemyEmotionData;
                // Damage of 7 or more draws from the two L voices; lower damage draws from the
                // three S voices. If the drawn entry has an empty voice id, the first voice of
                // that group is used. Example: damage 3 with a draw of 2 picks DAMAGE_S_3, falling
                // back to DAMAGE_S_1 if its voice_id is empty.
                if (damage >= 7)
                {
                    var rand = _random.Next(_maxRandValueL);
                    switch (rand)
                    {
                        case 0:
                            curVoice = getEmotionData.Invoke()[ClassCharaPrm.EmotionType.DAMAGE_L_1].voice_id;
                            break;
                        case 1:
                            curVoice = getEmotionData.Invoke()[ClassCharaPrm.EmotionType.DAMAGE_L_2].voice_id;
                            break;
                    }
                    if (string.IsNullOrEmpty(curVoice))
                    {
                        curVoice = getEmotionData.Invoke()[ClassCharaPrm.EmotionType.DAMAGE_L_1].voice_id;
                    }
                }
                else
                {
                    var rand = _random.Next(_maxRandValueS);
                    switch (rand)
                    {
                        case 0:
                            curVoice = getEmotionData.Invoke()[ClassCharaPrm.EmotionType.DAMAGE_S_1].voice_id;
                            break;
                        case 1:
                            curVoice = getEmotionData.Invoke()[ClassCharaPrm.EmotionType.DAMAGE_S_2].voice_id;
                            break;
                        case 2:
                            curVoice = getEmotionData.Invoke()[ClassCharaPrm.EmotionType.DAMAGE_S_3].voice_id;
                            break;
                    }
                    if (string.IsNullOrEmpty(curVoice))
                    {
                        curVoice = getEmotionData.Invoke()[ClassCharaPrm.EmotionType.DAMAGE_S_1].voice_id;
                    }
                }

                // This sequence runs on the immediate effect manager rather than inside the
                // returned damage sequence. It loads the voice resource first, then plays the
                // damage motion and face change, then plays the voice.
                ImmediateVfxMgr.GetInstance().Register(SequentialVfxPlayer.Create(
                        chara.CreateLoadVoiceResource(curVoice),
                        InstantVfx.Create(() =>
                        {
                            chara.PlayMotion(ClassCharaPrm.MotionType.damage);
                            chara.ChangeFace(ClassCharaPrm.FaceType.skin_02);
                        }),
                        chara.PlayVoice(curVoice, false)
                    )
                );
            };
        }

        public override VfxBase CreateHealing(int healAmount, int currentHealth, int maxHealth, int baseHealth)
        {
            // The health refresh and the heal number run in parallel.
            return ParallelVfxPlayer.Create(
                new RefreshHealthVfx(_battleCardView, currentHealth, maxHealth, baseHealth),
                new HealingVfx(_battleCardView, healAmount)
            );
        }

        public virtual VfxBase CreateCharacterPanelShake()
        {
            // Returns no shake by default; subclasses may return a real effect.
            return NullVfx.GetInstance();
        }

        public virtual VfxBase CreateRetire(BattlePlayerBase battlePlayerBase)
        {
            // Retirement uses the same sequence as destruction, with isRetire passed as true.
            return DestroyClassAndClearAllEffectsVfx(battlePlayerBase, true);
        }

        public override VfxBase CreateDestroy(BattleCardBase.DeathTypeInformation deathTypes, BattlePlayerBase battlePlayerBase)
		{
            return DestroyClassAndClearAllEffectsVfx(battlePlayerBase, false);
        }

        public override VfxBase CreateReflectionStart()
        {
            return new StartReflectionVfx(LeaderFrameMesh);
        }

        public override VfxBase CreateReflectionStop()
        {
            return new StopReflectionVfx(LeaderFrameMesh);
        }

        public override VfxBase CreateProtectionStart(ProtectionColorType type)
        {
            return new ProtectionClassStartVfx(LeaderFrameMesh, type);
        }

        public override VfxBase CreateProtectionStop()
        {
            return new ProtectionClassStopVfx(LeaderFrameMesh);
        }

        /// <summary>
        /// Stops all of the class card's skill effects, removes the card from play, then plays the
        /// destroy effect, strictly in that order. Retire and destroy differ only in the flag given
        /// to DestroyClassVfx.
        /// </summary>
        private VfxBase DestroyClassAndClearAllEffectsVfx(BattlePlayerBase battlePlayerBase, bool isRetire)
        {
            var classCard = battlePlayerBase.Class;

            return SequentialVfxPlayer.Create(
                classCard.SkillApplyInformation.AllSkillEffectStop(false, false),
                classCard.RemoveFromInPlay(),
                new DestroyClassVfx(_classBattleCardView, battlePlayerBase, _resourceMgr, isRetire)
            );
        }
    }
}
