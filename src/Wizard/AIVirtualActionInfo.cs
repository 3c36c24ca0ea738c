/*
 * Defines simulated attack and turn-end actions, each optionally linked to a premise action, along
 * with a hash that combines actor, target and premise. An action marked as used hashes to 0 in the
 * base and attack versions.
 */
using System;

namespace Wizard
{
	public abstract class AIVirtualActionInfo : AISituationInfo
	{
		public bool					IsAlreadyUsed		{ get; set; }
		public AIVirtualActionInfo	PremiseAction		{ get; private set; }

		public AIVirtualActionInfo( AIVirtualCard sourceCard, AIOperationType type, AIVirtualActionInfo premise ) :
		base( sourceCard, type, null )
		{
			IsAlreadyUsed = false;
			// Without a premise the action points to itself, which is how GetHash tells a real
			// premise apart.
			PremiseAction = (premise == null) ? this : premise;
		}

		public virtual UInt64 GetHash()
		{
			if( IsAlreadyUsed ) { return 0; }

			UInt64 hash = 0;
			// UInt64 arithmetic wraps on overflow in the default unchecked context. The premise
			// term recurses through the premise's own chain.
			hash += Actor.GetHash() * 6343;

			if( ActionTarget != null ) { hash += ActionTarget.GetHash() * 211; }

			// if you have premise action info
			if( PremiseAction != this ) { hash += PremiseAction.GetHash() * 735173; }

			return hash;
		}
	}

	public class AIVirtualAttackInfo : AIVirtualActionInfo
	{
		public bool				IsAttackFollower		{ get; private set; }
		public bool				IsBreakTarget;

		public AIVirtualAttackInfo( AIVirtualCard sourceCard, bool isAttackFollower, AIVirtualActionInfo premise = null ) : 
		base( sourceCard, AIOperationType.ATTACK, premise )
		{
			IsAttackFollower		= isAttackFollower;
			IsBreakTarget			= false;
		}

		public AIVirtualAttackInfo( AIVirtualCard sourceCard, AIVirtualCard target ) : 
		base( sourceCard, AIOperationType.ATTACK, null )
		{
			SetAttackTarget( target );
			IsAttackFollower		= true;
			IsBreakTarget			= false;
		}

		public void SetAttackTarget( AIVirtualCard target )
		{			
			SetSingleTargetInInfo( target, TargetSelectType.Default, AIScriptTokenArgType.TARGET_SELECT );
		}

		public override UInt64 GetHash()
		{
			return base.GetHash() * 1262293;
		}
	}

	public class AIVirtualTurnEndInfo : AIVirtualActionInfo
	{
		public AIVirtualTurnEndInfo( AIVirtualActionInfo premise = null ) : 
		base( null, AIOperationType.TURNEND, premise )
		{
		}

		public override UInt64 GetHash()
		{
			// Returns a fixed value, ignoring IsAlreadyUsed and the premise.
			return 9999991;
		}
	}

}
