/*
 * A component that, once base.Create has set _exist, builds one FlScrollBar on the object's root,
 * GameObject and camera from named parts. Release frees it and clears _exist; the null check stops
 * a repeated Create from building a second bar.
 */
using UnityEngine;

namespace MELVEFEN.Main.Utility
{
	public class FlScrollBarComponent : FlComponentBase
	{
		private FlScrollBar _scrollBar;
		public FlScrollBar ScrollBar { get { return _scrollBar; } }

		protected override void Create()
		{
			base.Create();
			if (_exist == false)
				return;

			// スクロールバー UI生成
			if (_scrollBar != null)
				return;
			_scrollBar = new FlScrollBar( _objectBase.Root, _objectBase.GameObject, _camera, "MOT_", "OBJ_hit", "MOT_frm_scrollMove", "MOT_btn_scrollMove" );

			// デバッグ
			DebugValue();
		}

		protected override void Release()
		{
			base.Release();

			// スクロールバー
			if (_scrollBar != null)
			{
				_scrollBar.Release();
				_scrollBar = null;
			}

			_exist = false;
		}

		protected override void DebugValue()
		{
		}
	}
}
