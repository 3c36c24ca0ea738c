using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// The card sleeves of the master, by id, with the ones the player has acquired.
	/// </summary>
	public class SleeveMgr
	{
		private List<Sleeve> _list = new List<Sleeve>();

		public void Add(Sleeve sleeve)
		{
			_list.Add(sleeve);
		}

		public bool IsContainsInMaster(long id)
		{
			return _list.Find(x => x.sleeve_id == id) != null;
		}

		/// <summary>
		/// An unknown id gives the default sleeve.
		/// </summary>
		public Sleeve Get(long id)
		{
			Sleeve sleeve = _list.Find(x => x.sleeve_id == id);
			if (sleeve == null && id != Cute.ResourcesManager.DEFAULT_SLEEVE_ID)
			{
				sleeve = _list.Find(x => x.sleeve_id == Cute.ResourcesManager.DEFAULT_SLEEVE_ID);
			}
			return sleeve;
		}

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
