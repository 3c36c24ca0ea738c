/*
 * Provides two lazily created shared no-op effects that report ended at once. NullVfx also reports
 * itself empty, so code that checks IsVfxNonEmpty skips it, while NotEmptyNullVfx counts as
 * non-empty.
 */
namespace Wizard.Battle.View.Vfx
{
	public class NullVfx : VfxBase
	{
		private static NullVfx _instance;

		public static NullVfx GetInstance()
		{
			if (_instance == null)
			{
				_instance = new NullVfx();
			}
			return _instance;
		}

		protected NullVfx() { }

		public override bool IsEnd { get { return true; } }

		public override bool IsVfxNonEmpty()
		{
			return false;
		}
	}

	/// <summary>空のVfxだが、エフェクトを追加したいときに使う。</summary>
	public class NotEmptyNullVfx : VfxBase
	{
		private static NotEmptyNullVfx _instance;

		public static NotEmptyNullVfx GetInstance()
		{
			if (_instance == null)
			{
				_instance = new NotEmptyNullVfx();
			}
			return _instance;
		}

		protected NotEmptyNullVfx() { }

		public override bool IsEnd { get { return true; } }
	}
}
