using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// Every sleeve of the master, by id; an unknown id resolves to the default sleeve.
	/// </summary>
	public class SleeveMgr
	{
		private readonly List<Sleeve> _list = new List<Sleeve>();

		public void Add(Sleeve sleeve)
		{
			_list.Add(sleeve);
		}

		public bool IsContainsInMaster(long id)
		{
			return _list.Find(x => x.sleeve_id == id) != null;
		}

		public Sleeve Get(long id)
		{
			Sleeve sleeve = _list.Find(x => x.sleeve_id == id);
			if (sleeve == null && id != Cute.ResourcesManager.DEFAULT_SLEEVE_ID)
			{
				sleeve = Get(Cute.ResourcesManager.DEFAULT_SLEEVE_ID);
			}
			return sleeve;
		}

		/// <summary>
		/// The sleeves the player has, in master order.
		/// </summary>
		public List<Sleeve> GetAcquiredList()
		{
			return _list.FindAll(x => x.IsAcquired);
		}

		public void Acquired(long id)
		{
			Get(id).Acquired();
		}

		public void SetNew(long id)
		{
			Get(id).SetNew();
		}

		public void UnsetNew(long id)
		{
			Get(id).UnsetNew();
		}
	}
}
