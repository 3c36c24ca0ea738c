/*
 * A component that, once base.Create has set _exist, builds one FlProgressBar on the object's root
 * and GameObject, passing "MOT_", 0 and 100. Release frees the bar and clears _exist.
 */
using UnityEngine;

namespace MELVEFEN.Main.Utility
{
	public class FlProgressBarComponent : FlComponentBase
	{
		private FlProgressBar _progressBar;
		public FlProgressBar ProgressBar { get { return _progressBar; } }

		protected override void Create()
		{
			base.Create();
			if (_exist == false)
				return;

			// プログレスバー
			if (_progressBar != null)
				return;
			// The null check above keeps a repeated Create from building a second bar.
			_progressBar = new FlProgressBar(_objectBase.Root, _objectBase.GameObject, "MOT_", 0f, 100f);

			// デバッグ
			DebugValue();
		}

		protected override void Release()
		{
			base.Release();

			// プログレスバー
			if (_progressBar != null)
			{
				_progressBar.Release();
				_progressBar = null;
			}

			_exist = false;
		}

		protected override void DebugValue()
		{
		}
	}
}
