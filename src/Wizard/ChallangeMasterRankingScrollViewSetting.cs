/*
 * Holds references to one ranking page's drag collider and its UIScrollView, which the ranking
 * dialog reads for each cloned page.
 */
using UnityEngine;

namespace Wizard {
	public class ChallangeMasterRankingScrollViewSetting : MonoBehaviour {
		public GameObject _collider;
		public UIScrollView _scrollView;
	}
}
