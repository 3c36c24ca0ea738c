namespace Wizard.Battle.View.Vfx
{
	/// <summary>
	/// Shared no-op with an empty loading and main part; always ended and empty.
	/// </summary>
	public class NullVfxWithLoading : VfxWithLoading
	{
		private static NullVfxWithLoading _instance;

		public static NullVfxWithLoading GetInstance()
		{
			if (_instance == null)
			{
				_instance = new NullVfxWithLoading();
			}
			return _instance;
		}

		protected NullVfxWithLoading() : base(NullVfx.GetInstance(), NullVfx.GetInstance()) { }

		public override bool IsEnd { get { return true; } }

		public override bool IsVfxNonEmpty()
		{
			return false;
		}
	}
}
