/*
 * Keeps buff targets and their buff info in two parallel lists, where the info at an index belongs
 * to the target at the same index. Both lists are created together on the first add, and Count is
 * zero while either list is null.
 */
using System;
using System.Collections.Generic;

namespace Wizard
{
	public class AISimulationBuffInfoCollection
	{
		public List<AIVirtualCard> BuffTargets { get; private set; }
		public List<AISimulationBuffInfo> BuffInfos { get; private set; }

		public int Count         { get{ return (BuffTargets == null || BuffInfos == null) ? 0 : BuffTargets.Count; } }

		public AISimulationBuffInfoCollection()
		{
			BuffTargets = null;
			BuffInfos = null;
		}

		public void Add( AIVirtualCard target, AISimulationBuffInfo buffInfo )
		{
			// A target that is already present is ignored, so the first buff info given for a card
			// is the one kept.
			if( BuffTargets != null && BuffTargets.Contains( target ) ) { return; }

			if( BuffTargets == null || BuffInfos == null )
			{
				BuffTargets = new List<AIVirtualCard>();
				BuffInfos = new List<AISimulationBuffInfo>();
			}
			
			BuffTargets.Add( target );
			BuffInfos.Add( buffInfo );
		}

		public void Add( AISimulationBuffInfoCollection buffCollection )
		{
			if( buffCollection != null && buffCollection.Count > 0 )
			{
				if( BuffTargets == null || BuffInfos == null )
				{
					BuffTargets = new List<AIVirtualCard>();
					BuffInfos = new List<AISimulationBuffInfo>();
				}

				// Pairs are appended without the duplicate check of the single-item Add, so a
				// target can appear twice. Lookups by card then use the first occurrence, through
				// IndexOf.
				for( int i = 0; i < buffCollection.Count; ++i )
				{
					BuffTargets.Add( buffCollection.BuffTargets[i] );
					BuffInfos.Add( buffCollection.BuffInfos[i] );
				}
			}
		}

		public void UpdateBuffInfo( AIVirtualCard target, int attack, int life, bool isTemp )
		{
			if( BuffTargets == null || BuffInfos == null || BuffTargets.Contains( target ) == false ) { return; }

			// Totals always grow, and the temporary part grows too when isTemp is set. For
			// example, attack 2, life 1 with isTemp true adds 2/1 to both the totals and the
			// temps.
			int index = BuffTargets.IndexOf( target );
			BuffInfos[ index ].TotalAttackBuff += attack;
			BuffInfos[ index ].TotalLifeBuff += life;

			if( isTemp )
			{
				BuffInfos[ index ].TempAttackBuff += attack;
				BuffInfos[ index ].TempLifeBuff += life;
			}
		}

		public AIVirtualCard GetBuffTarget( int index )
		{
			// Only the upper bound is checked; a negative index still throws from the list
			// indexer.
			if( BuffTargets == null || BuffTargets.Count <= index ) { return null; }
	
			return BuffTargets[index];
		}

		public AISimulationBuffInfo GetBuffInfo( int index )
		{
			if( BuffInfos == null || BuffInfos.Count <= index ) { return null; }

			return BuffInfos[index];
		}

		public AISimulationBuffInfo GetBuffInfo( AIVirtualCard card )
		{
			if( BuffTargets == null || BuffInfos == null || BuffTargets.Contains( card ) == false ) { return null; }

			int index = BuffTargets.IndexOf( card );
			return BuffInfos[index];
		}

		public bool Contains( AIVirtualCard card )
		{
			if( BuffTargets == null ) { return false; }

			return BuffTargets.Contains( card );
		}
	}


}
