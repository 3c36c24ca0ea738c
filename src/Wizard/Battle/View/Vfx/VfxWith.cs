/*
 * Pairs an effect with one or two values; the properties can be set only by the constructors.
 */
namespace Wizard.Battle.View.Vfx
{
	public class VfxWith<T>
	{
		public VfxBase Vfx { get; private set; }
		public T Value { get; private set; }

		public VfxWith(VfxBase vfx, T value)
		{
			Vfx = vfx;
			Value = value;
		}

		/// <summary>A vfx with no value alongside it.</summary>
		public VfxWith(VfxBase vfx) : this(vfx, default(T))
		{
		}
	}

	/// <summary>
	/// The two-value form has no effect-only constructor.
	/// </summary>
	public class VfxWith<T1, T2>
	{
		public VfxBase Vfx { get; private set; }
		public T1 Value_1 { get; private set; }
		public T2 Value_2 { get; private set; }

		public VfxWith(VfxBase vfx, T1 value_1, T2 value_2)
		{
			Vfx = vfx;
			Value_1 = value_1;
			Value_2 = value_2;
		}
	}
}
