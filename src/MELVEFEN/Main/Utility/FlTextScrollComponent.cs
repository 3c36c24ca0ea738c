/*
 * A component that, once base.Create has set _exist, builds one FlTextScroll on the object's root,
 * GameObject and camera from named parts. Unlike the bar components, it doesn't call DebugValue;
 * Release frees the scroll and clears _exist.
 */
using UnityEngine;

namespace MELVEFEN.Main.Utility
{
	public class FlTextScrollComponent : FlComponentBase
	{
		private FlTextScroll _textScroll;
		public FlTextScroll TextScroll { get { return _textScroll; } }

		protected override void Create()
		{
			base.Create();
			if (_exist == false)
				return;

			// テキストスクロールバー UI生成
			if (_textScroll != null)
				return;
			_textScroll = new FlTextScroll( _objectBase.Root, _objectBase.GameObject, _camera,  "MOT_", "OBJ_hit", "TXT_", "OBJ_pos_start", "OBJ_pos_end");

		}

		protected override void Release()
		{
			base.Release();

			// テキストスクロールバー
			if (_textScroll != null)
			{
				_textScroll.Release();
				_textScroll = null;
			}

			_exist = false;
		}

		protected override void DebugValue()
		{
		}
	}
}
