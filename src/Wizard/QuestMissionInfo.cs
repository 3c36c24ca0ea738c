/*
 * Builds MissionDataList from a JSON array, with one QuestMissionData per element. A null input,
 * or the default constructor, leaves an empty list that is not null.
 */
using LitJson;
using System.Collections.Generic;

namespace Wizard{
	public class QuestMissionInfo{
		public List<QuestMissionData> MissionDataList{
			get;
			private set;
		}


		public QuestMissionInfo(){
			Initialize();
		}
		public QuestMissionInfo(JsonData data){
			Initialize();
			if (data == null) {
				return;
			}
			for (int i=0; i<data.Count; i++) {
				MissionDataList.Add(new QuestMissionData(data[i]));
			}
		}

		void Initialize(){
			MissionDataList = new List<QuestMissionData>();
		}
	}
}
