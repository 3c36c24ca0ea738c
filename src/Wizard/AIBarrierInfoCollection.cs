/*
 * Holds a card's barriers in the order they were added and works out damage through them. Clone
 * deep-copies each entry, so hits computed on a copy leave the original untouched. Deprive removes
 * matching barriers starting from the end. CalcDamageAmount passes the damage through each barrier
 * in turn.
 */
using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// The barriers on a card: damage cuts, which lower every hit, and clippings, which stop one
	/// big enough hit.
	/// </summary>
	public class AIBarrierInfoCollection
	{
		private readonly List<AIBarrierInfoBase> _infos = new List<AIBarrierInfoBase>();

		/// <summary>
		/// Exposes the live list, so changes made through it affect this collection.
		/// </summary>
		public List<AIBarrierInfoBase> Infos
		{
			get { return _infos; }
		}

		public int BarrierCount
		{
			get { return _infos.Count; }
		}

		public AIBarrierInfoCollection Clone()
		{
			var clone = new AIBarrierInfoCollection();
			for (int i = 0; i < _infos.Count; i++)
			{
				clone._infos.Add(_infos[i].Clone());
			}
			return clone;
		}

		public void Add(AIBarrierInfoBase info)
		{
			if (info != null)
			{
				_infos.Add(info);
			}
		}

		public void AddDamageCutInfo(int amount, AIDamageType damageType)
		{
			// A cut of zero or less is not stored.
			if (amount > 0)
			{
				_infos.Add(new AIDamageCutInfo(amount, damageType));
			}
		}

		public void AddDamageClippingInfo(int amount, AIDamageType damageType, int range)
		{
			_infos.Add(new AIDamageClippingInfo(amount, range, damageType));
		}

		public void DepriveDamageCut(int amount, AIDamageType damageType)
		{
			Deprive(AIBarrierType.DamageCut, amount, damageType);
		}

		public void DepriveDamageClipping(int amount, AIDamageType damageType, int range)
		{
			Deprive(AIBarrierType.DamageClipping, amount, damageType);
		}

		private void Deprive(AIBarrierType type, int amount, AIDamageType damageType)
		{
			// Walks backwards so RemoveAt does not skip the next entry.
			for (int i = _infos.Count - 1; i >= 0; i--)
			{
				AIBarrierInfoBase info = _infos[i];
				// Damage type All matches every barrier of the given kind; other types match only
				// barriers whose IsTarget accepts them.
				if (info.BarrierType != type || !(damageType == AIDamageType.All || info.IsTarget(damageType)))
				{
					continue;
				}
				// An amount of zero or less removes every matching barrier; otherwise the
				// barrier's own Deprive decides, and true removes it.
				if (amount <= 0 || info.Deprive(amount))
				{
					_infos.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// The damage left after the barriers. With isApply a clipping that stops the hit is spent.
		/// </summary>
		public int CalcDamageAmount(AIVirtualCard owner, int damage, AIDamageType damageType, bool isApply)
		{
			int result = damage;
			// Stops early once the damage reaches 0. For example, 5 damage through a cut of 2 and
			// then a clipping: the cut leaves 3, and the clipping then sees 3.
			for (int i = 0; i < _infos.Count && result > 0; i++)
			{
				AIBarrierInfoBase info = _infos[i];
				int after = info.ApplyDamage(owner, result, damageType);
				// A shield that turns positive damage into 0 is removed only when isApply is set;
				// without it nothing is spent, so the same prediction can be asked again.
				if (after == 0 && result > 0 && info.IsShield() && isApply)
				{
					_infos.RemoveAt(i);
					return 0;
				}
				result = after;
			}
			return result;
		}

		public int CalcDamageAmount(AIVirtualCard owner, int damage, bool isSkillDamage, bool isApply)
		{
			return CalcDamageAmount(owner, damage, isSkillDamage ? AIDamageType.Skill : AIDamageType.Attack, isApply);
		}
	}
}
