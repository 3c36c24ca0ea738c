/*
 * Builds the Vfx for each visual event of one card: drawing, summoning, destruction, banishing,
 * status icons and loops, attacks, damage and healing. Each method wraps the card view held at
 * construction in a ready-made Vfx class and returns it unplayed. The isPlayer flag and resource
 * manager go to the Vfx that need them. Every method is virtual and several return
 * NullVfx.GetInstance(), so a subclass can override just the events its card type shows
 * differently.
 */
using Wizard.Battle.Resource;
using System.Collections.Generic;
using UnityEngine;

namespace Wizard.Battle.View.Vfx
{
    /// <summary>
    /// カードのVfx生成ロジック
    /// </summary>
    public class CardVfxCreatorBase : ICardVfxCreator
    {
        /// <summary>
        /// Chooses the player or opponent version of the draw effect and is passed on to AttackVfx.
        /// </summary>
        protected readonly bool _isPlayer;
        protected readonly IBattleCardView _battleCardView;
        /// <summary>
        /// Handed to the Vfx that load their own effects and sounds.
        /// </summary>
        protected readonly IBattleResourceMgr _resourceMgr;

        /// <summary>
        /// Seconds of wait appended after a buff or debuff change when useWait is true.
        /// </summary>
        const float REFRESH_CARD_PARAMETER_WAIT_TIME = 0.2f;

        public CardVfxCreatorBase( bool isPlayer, IBattleCardView battleCardView, IBattleResourceMgr resourceMgr )
        {
            _isPlayer = isPlayer;
            _battleCardView = battleCardView;
            _resourceMgr = resourceMgr;
        }


#region animation virtual function

        public virtual VfxBase CreateDraw( Vector3 pos, bool isCardRare )
        {
            // Player cards use PlayerOpenCardVfx and opponent cards use OpponentOpenCardVfx; both
            // get the same position and rarity flag.
            if ( _isPlayer == true ){
                return new PlayerOpenCardVfx( _battleCardView , pos, isCardRare );
            } else {
                return new OpponentOpenCardVfx( _battleCardView , pos, isCardRare );
            }
        }

        public virtual VfxBase CreatePick()
        {
            return new StartSummonCardVfx( _battleCardView, _resourceMgr );
        }

        public virtual VfxBase CreateDestroy(BattleCardBase.DeathTypeInformation deathTypes, BattlePlayerBase battlePlayerBase)
        {
            // CreateDestroy defaults to NullVfx.GetInstance(), while destroying from hand builds
            // DestroyHandCardVfx below.
            return NullVfx.GetInstance();
        }

        public virtual VfxBase CreateDestroyHand(BattleCardBase.DeathTypeInformation deathTypes, BattlePlayerBase battlePlayerBase)
        {
            return new DestroyHandCardVfx(_battleCardView, deathTypes, battlePlayerBase, _resourceMgr);
        }

        public virtual VfxBase CreateBanish(BattleCardBase.DeathTypeInformation deathTypes, BattlePlayerBase battlePlayerBase)
        {
            return new BanishVfx(_battleCardView, deathTypes, battlePlayerBase, _resourceMgr);
        }

        /// <summary>
        /// Returns VfxWithLoading rather than VfxBase, as CreateFusionHand does.
        /// </summary>
        public virtual VfxWithLoading CreateBanishHand(BattleCardBase.DeathTypeInformation deathTypes, BattlePlayerBase battlePlayerBase)
        {
            return new BanishHandVfx(_battleCardView, deathTypes, battlePlayerBase, _resourceMgr);
        }

        public virtual VfxBase CreateGeton(Transform vehicleCardTrans, IBattleCardView vehicleCardView, BattleCardBase.DeathTypeInformation deathTypes, BattlePlayerBase battlePlayerBase)
        {
            // Builds the ride effect on the vehicle's view and transform. It then adds two icon
            // steps to the ride effect's main Vfx: the geton_after icon is added before the geton
            // icon is removed.
            GetonVfx geton = new GetonVfx(vehicleCardView, vehicleCardTrans, _battleCardView, deathTypes, battlePlayerBase, _resourceMgr);

            geton.RegisterToMainVfx(vehicleCardView.AddBattleCardIcon("geton_after", "battle_notice_status_10"));
            geton.RegisterToMainVfx(vehicleCardView.DeleteBattleCardIcon("geton"));

            return geton;
        }

        public virtual VfxWithLoading CreateFusionHand(BattlePlayerBase battlePlayerBase, IBattleCardView fusionCardView)
        {
            return new FusionHandVfx(_battleCardView, fusionCardView, battlePlayerBase, _resourceMgr);
        }

 #endregion


 #region status virtual function

        /// <summary>
        /// isDead and isEvolve are passed through: a dead card gets no refresh, and an evolving
        /// card skips the 0.3-second wait.
        /// </summary>
        public virtual VfxBase CreateParameterChange(BattleCardBase.ParameterChangeInformation parameterChangeInfo, bool isDead, bool isEvolve)
        {
            return new ParameterChangeVfx(_battleCardView, parameterChangeInfo, isDead, isEvolve);
        }

        /// <summary>
        /// Buff and debuff starts and stops all go through CreateChangeBuffStatusVfx, so each gets
        /// the same optional wait.
        /// </summary>
        public virtual VfxBase CreateBuffStart(BattleCardBase.ParameterChangeInformation parameterChangeInfo, bool useWait = true)
        {
            return CreateChangeBuffStatusVfx( new StartBuffVfx(_battleCardView, parameterChangeInfo), useWait );
        }

        public virtual VfxBase CreateBuffStop(BattleCardBase.ParameterChangeInformation parameterChangeInfo, bool useWait = true)
        {
            return CreateChangeBuffStatusVfx( new StopBuffVfx(_battleCardView, parameterChangeInfo), useWait );
        }

        public virtual VfxBase CreateDebuffStart(BattleCardBase.ParameterChangeInformation parameterChangeInfo, bool useWait = true)
        {
            return CreateChangeBuffStatusVfx(new StartDebuffVfx(_battleCardView, parameterChangeInfo), useWait);
        }

        public virtual VfxBase CreateDebuffStop(BattleCardBase.ParameterChangeInformation parameterChangeInfo, bool useWait = true)
        {
            return CreateChangeBuffStatusVfx(new StopDebuffVfx(_battleCardView, parameterChangeInfo), useWait);
        }

        /// <summary>
        /// isDebuff reaches StartBuffInHandVfx, where it picks the debuff effect and sound pair.
        /// </summary>
        public virtual VfxBase CreateBuffStartInHand(BattleCardBase.ParameterChangeInformation parameterChangeInfo, bool useWait = true, bool isDebuff = false)
        {
            return CreateChangeBuffStatusVfx(new StartBuffInHandVfx(_battleCardView, parameterChangeInfo, isDebuff), useWait);
        }

        /// <summary>
        /// With useWait true the result is the original Vfx followed by a 0.2-second wait. With
        /// false it is the original alone in a sequence, so the return shape is the same either
        /// way.
        /// </summary>
        private VfxBase CreateChangeBuffStatusVfx(VfxBase originalVfx, bool useWait)
        {
            SequentialVfxPlayer seqVfx = SequentialVfxPlayer.Create(originalVfx);

            if (useWait)
                seqVfx.Register(WaitVfx.Create(REFRESH_CARD_PARAMETER_WAIT_TIME));

            return seqVfx;
        }

        /// <summary>
        /// Guard, protection, not-be-attacked, untouchable, sneak and force-can't-attack each have
        /// their own start and stop classes, all built on this creator's card view.
        /// </summary>
        public virtual VfxBase CreateGuardStart()
        {
            return new GuardStartVfx(_battleCardView);
        }

        public virtual VfxBase CreateGuardStop()
        {
            return new GuardStopVfx(_battleCardView);
        }

		 
        /// <summary>
        /// Killer and drain are shown as card icons. The key given here must match the key passed
        /// to DeleteBattleCardIcon in the matching stop method.
        /// </summary>
        public virtual VfxBase CreateKillerStart()
        {
            return _battleCardView.AddBattleCardIcon("killer" , "battle_notice_status_01" );
        }

        public virtual VfxBase CreateKillerStop()
        {
            return _battleCardView.DeleteBattleCardIcon("killer");
        }

 		 
        public virtual VfxBase CreateProtectionStart( ProtectionColorType type)
        {
			return new ProtectionStartVfx(_battleCardView, type);
        }

        public virtual VfxBase CreateProtectionStop()
        {
            return new ProtectionStopVfx(_battleCardView);
        }

        public virtual VfxBase CreateNotBeAttackedStart()
        {
            return new NotBeAttackedStartVfx(_battleCardView);
        }

        public virtual VfxBase CreateNotBeAttackedStop()
        {
            return new NotBeAttackedStopVfx(_battleCardView);
        }

        public virtual VfxBase CreateUntouchableStart()
        {
            return new UntouchableStartVfx(_battleCardView);
        }

        public virtual VfxBase CreateUntouchableStop()
        {
            return new UntouchableStopVfx(_battleCardView);
        }
        
        public virtual VfxBase CreateQuick(bool hasAttacksRemaining, bool isCardUnableToAttackClass)
        {
            return new QuickVfx(_battleCardView,hasAttacksRemaining,isCardUnableToAttackClass);
        }

        public virtual VfxBase CreateSneakStart()
        {
            return new SneakStartVfx(_battleCardView);
        }

        public virtual VfxBase CreateSneakStop()
        {
            return new SneakStopVfx(_battleCardView);
        }

		 
        public virtual VfxBase CreateForceCantAttackStart()
        {
			return new ForceCantAttackPlay(_battleCardView);
        }

        public virtual VfxBase CreateForceCantAttackStop()
        {
            return new ForceCantAttackStop(_battleCardView);
        }

		 
        public virtual VfxBase CreateDrainStart()
        {           
            return _battleCardView.AddBattleCardIcon("drain" , "battle_notice_status_07" );
        }

        public virtual VfxBase CreateDrainStop()
        {
            return _battleCardView.DeleteBattleCardIcon("drain");
        }

#endregion


#region animations

        /// <summary>
        /// Uses the views passed in for attacker and target rather than this creator's card view.
        /// </summary>
        public virtual VfxBase CreateAttack(IBattleCardView attackCardView, IBattleCardView attackTargetCardView)
        {
            return new AttackVfx(attackCardView, attackTargetCardView, _isPlayer, _resourceMgr);
        }

        public virtual VfxBase CreateAttackFloatUp()
        {
            return new AttackFloatUpVfx( _battleCardView);
        }

        public virtual VfxBase CreateAttackFloatDown( bool isAttacker, bool isDead, int attackableCount )
        {
            // A defender always gets zero attacks left and drops back to z 0. An attacker with
            // attackableCount 1 whose target lives stays raised.
            int numberOfAttacksLeft = (isAttacker == false) ? 0 : attackableCount;

            return new AttackFloatDownVfx( _battleCardView, numberOfAttacksLeft,isDead );
        }

        public virtual VfxBase CreateMoving(Vector3 pos)
        {
            // A new instance is built for each position, so CardMoveVfx's saved point starts at
            // (0,0,0) on every call.
            return new CardMoveVfx(_battleCardView, pos);
        }

        public virtual VfxBase CreateDamage(int damage, int currentHealth, int maxHealth, int baseHealth, bool isReflectedDamage, bool isSkillDamage)
        {
            // The damage effect and the health refresh start together.
            return ParallelVfxPlayer.Create(
                CreateDamageVfx(damage, isReflectedDamage),
                new RefreshHealthVfx(_battleCardView, currentHealth, maxHealth, baseHealth));
        }

        /// <summary>
        /// 反射ダメージの有無でダメージ演出を変更
        /// </summary>
        protected DamageVfx CreateDamageVfx(int damage, bool isReflectedDamage)
        {
            // ReflectedDamageVfx is returned through the DamageVfx type, so it derives from
            // DamageVfx.
            if (!isReflectedDamage)
            {
                return new DamageVfx(_battleCardView, damage);
            }
            else
            {
                return new ReflectedDamageVfx(_battleCardView, damage);
            }
        }

        public virtual VfxBase CreateHealing(int healAmount, int currentHealth, int maxHealth, int baseHealth)
        {
            // The health refresh and the heal effect start together, following the same pattern as
            // CreateDamage.
            return ParallelVfxPlayer.Create(
                new RefreshHealthVfx(_battleCardView, currentHealth, maxHealth, baseHealth),
                new HealingVfx(_battleCardView, healAmount));
        }

        public virtual VfxBase CreateMaskCardInPlay()
        {
            // No mask effect by default.
            return NullVfx.GetInstance();
        }

 #endregion

        #region 反射用スタックの演出

        /// <summary>
        /// 反射スキルを持つプレイヤーのフィールドに反射用スタックのカード生成演出を作る
        /// </summary>
        /// <returns>反射用スタックのカード生成演出</returns>
        public virtual VfxBase CreateReflectionStart()
        {
            //Vfxなしのナル演出を作る
            return NullVfx.GetInstance();
        }

        /// <summary>
        /// スタックのカードを表示する演出を作る
        /// </summary>
        /// <returns></returns>
        public virtual VfxBase CreateReflectionStop()
        {
            // The reflection and heavenly aegis pairs all return NullVfx.GetInstance() here; a
            // subclass can supply real effects.
            return NullVfx.GetInstance();
        }

        public virtual VfxBase CreateHeavenlyAegisStart()
        {
            //Vfxなしのナル演出を作る
            return NullVfx.GetInstance();
        }

        /// <summary>
        /// 天啓スキルの生成演出を作る
        /// </summary>
        /// <returns></returns>
        public virtual VfxBase CreateHeavenlyAegisStop()
        {
            return NullVfx.GetInstance();
        }
        #endregion

        /// <summary>
        /// Takes the card itself rather than this creator's view.
        /// </summary>
        public virtual VfxBase CreateChangeAffiliation(BattleCardBase card, CardBasePrm.ClanType clan, List<CardBasePrm.TribeType> tribe)
        {
            return new ChangeAffiliationVfx( card, clan ,tribe);
        }
    }
}
