/*
 * A component that, once base.Create has set _exist, builds one FlSlideBar on the object's root,
 * GameObject and camera from named parts. Release frees it and clears _exist, and a repeated
 * Create is skipped.
 */
using UnityEngine;

namespace MELVEFEN.Main.Utility
{
	public class FlSlideBarComponent : FlComponentBase
	{
		private FlSlideBar _slideBar;
		public FlSlideBar SlideBar { get { return _slideBar; } }

		protected override void Create()
		{
			base.Create();
			if (_exist == false)
				return;

			// スライドバー UI生成
			if (_slideBar != null)
				return;
			_slideBar = new FlSlideBar( _objectBase.Root, _objectBase.GameObject, _camera, "MOT_", "OBJ_hit", "MOT_btn_slideMove" );

			// デバッグ
			DebugValue();
		}

		protected override void Release()
		{
			base.Release();

			// スライドバー
			if (_slideBar != null)
			{
				_slideBar.Release();
				_slideBar = null;
			}

			_exist = false;
		}

		protected override void DebugValue()
		{
		}
	}
}
