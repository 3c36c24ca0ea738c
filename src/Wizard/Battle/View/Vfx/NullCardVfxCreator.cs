/*
 * A do-nothing ICardVfxCreator, reached through a lazily created singleton. Every factory method
 * ignores its arguments and returns an object from a static GetInstance call instead of building
 * visuals. Most return NullVfx. The hand banish and fusion factories and the geton factory return
 * NullVfxWithLoading, and the damage factory returns NotEmptyNullVfx. Code that expects a card
 * effect creator can use this in place of a real one and still receive an effect object to
 * register.
 */
using UnityEngine;

namespace Wizard.Battle.View.Vfx
{
	public class NullCardVfxCreator : ICardVfxCreator
	{
		/// <summary>
		/// Filled on the first GetInstance call; the null check has no locking, so creation relies
		/// on single-threaded callers.
		/// </summary>
		static NullCardVfxCreator m_instance = null;

		/// <summary>
		/// Creates the shared instance on first use and returns the same one on every later call.
		/// </summary>
		public static NullCardVfxCreator GetInstance()
		{
			if (m_instance == null) m_instance = new NullCardVfxCreator();
			return m_instance;
		}

		/// <summary>
		/// Private, so GetInstance is the only way to obtain an instance.
		/// </summary>
		NullCardVfxCreator() { }

    public VfxBase CreateDraw(Vector3 pos, bool isCardRare)
    {
      return NullVfx.GetInstance();
    }

    public VfxBase CreatePick()
    {
      return NullVfx.GetInstance();
    }
    public VfxBase CreateDestroy(BattleCardBase.DeathTypeInformation deathTypes, BattlePlayerBase battlePlayerBase)
    {
      return NullVfx.GetInstance();
    }

    public VfxBase CreateDestroyHand(BattleCardBase.DeathTypeInformation deathTypes, BattlePlayerBase battlePlayerBase)
    {
      return NullVfx.GetInstance();
    }

    public VfxBase CreateBanish(BattleCardBase.DeathTypeInformation deathTypes, BattlePlayerBase battlePlayerBase)
    {
      return NullVfx.GetInstance();
    }

		/// <summary>
		/// The declared return type is VfxWithLoading, so this returns NullVfxWithLoading rather
		/// than NullVfx.
		/// </summary>
		public VfxWithLoading CreateBanishHand(BattleCardBase.DeathTypeInformation deathTypes, BattlePlayerBase battlePlayerBase)
		{
			return NullVfxWithLoading.GetInstance();
		}

		/// <summary>
		/// Returns NullVfxWithLoading even though the declared return type is only VfxBase.
		/// </summary>
		public VfxBase CreateGeton(Transform vehicleCardTrans, IBattleCardView vehicleCardView, BattleCardBase.DeathTypeInformation deathTypes, BattlePlayerBase battlePlayerBase)
		{
			return NullVfxWithLoading.GetInstance();
		}

		/// <summary>
		/// Like the hand banish factory, declared as VfxWithLoading and returning
		/// NullVfxWithLoading.
		/// </summary>
		public VfxWithLoading CreateFusionHand(BattlePlayerBase battlePlayerBase, IBattleCardView fusionCard)
		{
			return NullVfxWithLoading.GetInstance();
		}

    public VfxBase CreateParameterChange(BattleCardBase.ParameterChangeInformation parameterChangeInfo, bool isDead, bool isEvolve)
    {
      return NullVfx.GetInstance();
    }

    public VfxBase CreateBuffStart(BattleCardBase.ParameterChangeInformation parameterChangeInfo, bool useWait = true)
    {
      return NullVfx.GetInstance();
    }

    public VfxBase CreateBuffStop(BattleCardBase.ParameterChangeInformation parameterChangeInfo, bool useWait = true)
    {
      return NullVfx.GetInstance();
    }

    public VfxBase CreateDebuffStart(BattleCardBase.ParameterChangeInformation parameterChangeInfo, bool useWait = true)
    {
      return NullVfx.GetInstance();
    }

    public VfxBase CreateDebuffStop(BattleCardBase.ParameterChangeInformation parameterChangeInfo, bool useWait = true)
    {
      return NullVfx.GetInstance();
    }

    public VfxBase CreateBuffStartInHand(BattleCardBase.ParameterChangeInformation parameterChangeInfo, bool useWait = true, bool isDebuff = false)
    {
      return NullVfx.GetInstance();
    }

    public VfxBase CreateGuardStart()
		{
			return NullVfx.GetInstance();
		}

		public VfxBase CreateGuardStop()
		{
			return NullVfx.GetInstance();
		}

		public VfxBase CreateKillerStart()
		{
			return NullVfx.GetInstance();
		}

		public VfxBase CreateKillerStop()
		{
			return NullVfx.GetInstance();
		}

		public VfxBase CreateProtectionStart(ProtectionColorType tyep)
		{
			return NullVfx.GetInstance();
		}

		public VfxBase CreateProtectionStop()
		{
			return NullVfx.GetInstance();
		}

		public VfxBase CreateNotBeAttackedStart()
		{
			return NullVfx.GetInstance();
		}

		public VfxBase CreateNotBeAttackedStop()
		{
			return NullVfx.GetInstance();
		}

    public VfxBase CreateUntouchableStart()
    {
      return NullVfx.GetInstance();
    }

    public VfxBase CreateUntouchableStop()
    {
      return NullVfx.GetInstance();
    }

    public VfxBase CreateQuick(bool hasAttacksRemaining, bool isCardUnableToAttackClass)
		{
			return NullVfx.GetInstance();
		}

		public VfxBase CreateSneakStart()
		{
			return NullVfx.GetInstance();
		}

		public VfxBase CreateSneakStop()
		{
			return NullVfx.GetInstance();
		}

    public VfxBase CreateForceCantAttackStart()
    {
      return NullVfx.GetInstance();
    }

    public VfxBase CreateForceCantAttackStop()
    {
      return NullVfx.GetInstance();
    }

    public VfxBase CreateDrainStart()
		{
			return NullVfx.GetInstance();
		}

		public VfxBase CreateDrainStop()
		{
			return NullVfx.GetInstance();
		}

		public VfxBase CreateAttack(IBattleCardView attackCardView, IBattleCardView attackTargetCardView)
		{
			return NullVfx.GetInstance();
		}

		public VfxBase CreateAttackFloatUp()
		{
			return NullVfx.GetInstance();
		}

		public VfxBase CreateAttackFloatDown(bool isAttacker, bool isDead, int attackableCount)
		{
			return NullVfx.GetInstance();
		}

		public VfxBase CreateMoving(Vector3 pos)
		{
			return NullVfx.GetInstance();
		}

		/// <summary>
		/// The only factory here returning NotEmptyNullVfx. Damage, health and the reflected and
		/// skill flags are all ignored.
		/// </summary>
		public VfxBase CreateDamage(int damage, int currentHealth, int maxHealth, int baseHealth, bool isReflectedDamage, bool IsSkillDamage)
		{
			return NotEmptyNullVfx.GetInstance();
		}

    public VfxBase CreateHealing(int healAmount, int currentHealth, int maxHealth, int baseHealth)
    {
      return NullVfx.GetInstance();
    }

    public VfxBase CreateMaskCardInPlay()
    {
      return NullVfx.GetInstance();
    }

    public VfxBase CreateReflectionStart()
    {
      return NullVfx.GetInstance();
    }

    public VfxBase CreateReflectionStop()
    {
      return NullVfx.GetInstance();
    }

		public VfxBase CreateHeavenlyAegisStart()
		{
			return NullVfx.GetInstance();
		}

		public VfxBase CreateHeavenlyAegisStop()
		{
			return NullVfx.GetInstance();
		}

		/// <summary>
		/// The tribe list type is fully qualified because the file imports only UnityEngine.
		/// </summary>
		public VfxBase CreateChangeAffiliation(BattleCardBase card, CardBasePrm.ClanType clan, System.Collections.Generic.List<CardBasePrm.TribeType> tribe)
		{
			return NullVfx.GetInstance();
		}
	}
}
