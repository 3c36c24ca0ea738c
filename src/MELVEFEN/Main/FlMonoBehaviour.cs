using UnityEngine;

namespace MELVEFEN.Main{
	/// <summary>
	/// モノビヘイビアーベース継承クラス
	/// </summary>
	public class FlMonoBehaviour : MonoBehaviour{

		// 表示フラグ
		protected bool _visible;
		/// <summary>
		/// NonSerialized keeps this out of saved data, so it starts false after every load.
		/// </summary>
		[System.NonSerialized]public bool _visibleInHierarchy;

		public bool Visible
		{
			get
			{
				return _visible;
			}
		}

		public bool VisibleInHierarchy
		{
			get
			{
				return _visibleInHierarchy;
			}
		}


		/// <summary>
		/// 表示ステータス切り替え
		/// </summary>
		/// <param name="visible">If set to <c>true</c> visible.</param>
		public virtual void SetVisible(bool visible)
		{
			// Only records the flag; subclasses override this to actually show or hide.
			_visible = visible;
		}

	}
}
