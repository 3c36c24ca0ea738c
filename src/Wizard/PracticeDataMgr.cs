/*
 * Holds practice entries built from a JSON array, filters them by class, and records each class ID
 * with campaign entries once.
 */
using System.Linq;
using System.Collections.Generic;
using LitJson;

namespace Wizard
{
	public class PracticeDataMgr
	{
		private List<PracticeData> _dataList = new List<PracticeData>();
		public List<int> CampaignClassIdList { get; private set; } = new List<int>();

		public PracticeDataMgr( JsonData data )
		{
			// Null data leaves both lists empty.
			if( data == null ) return;

			for( int i = 0; i < data.Count; ++i )
			{
				_dataList.Add( new PracticeData( data[i] ) );
			}

			foreach( PracticeData pData in _dataList )
			{
				if( pData.IsCampaign && !CampaignClassIdList.Contains( pData.ClassId ) )
				{
					CampaignClassIdList.Add( pData.ClassId );
				}
			}
		}

		/// <summary>
		/// Builds a new list per call, keeping source order.
		/// </summary>
		public List<PracticeData> GetClassDataList( int classId )
		{
			return _dataList.Where( ( PracticeData data ) => { return data.ClassId == classId; } ).ToList();
		}
	}
}
