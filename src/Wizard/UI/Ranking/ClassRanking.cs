/*
 * Class ranking panel: after the shared setup, it adds eight tabs to the TabList. Each tab
 * forwards its GameObject and zero-based index to the delegate given to Create. Reset also resets
 * the tab list.
 */
using UnityEngine;

namespace Wizard.UI.Ranking
{
	public class ClassRanking : BaseRanking 
	{
		public delegate void TabClickDelegate(GameObject go, int tabId);
        [SerializeField]
        private Wizard.UI.Common.TabList _tabList;
        private TabClickDelegate _onClickTab;

		public void Create(int itemMaxNum, TabClickDelegate onClickTab)
		{
			CreateCommon(itemMaxNum);

			_onClickTab = onClickTab;
			CreateTab();
		}

		public override void Reset()
		{
			base.Reset();
            _tabList.Reset();


        }

		private void CreateTab()
		{
			// Tab i = 0 gets sprite id "class_tab_ranking_01" and name "Class_1(Clone)", because
			// of the "00" format and the 1-based name.
			var tabCnt = 8;
			for (int i = 0; i < tabCnt; i++)
            {
				// This per-iteration copy is required: capturing the loop variable i directly
				// would make every tab report 8.
				var newIdx = i;
				var tabGo = _tabList.AddTab((g) =>
				 {
					 _onClickTab(g, newIdx);
				 },"class_tab_ranking_"+(i+1).ToString("00"));

				tabGo.name = "Class_" + (i + 1).ToString() + "(Clone)";
            }
        }

        public Wizard.UI.Common.TabList getTabList()
        {
            return _tabList;
        }
	}


}
