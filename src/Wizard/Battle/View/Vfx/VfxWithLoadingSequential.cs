/*
 * Combines many loading and main effect pairs. All loading effects run together in one
 * ParallelVfxPlayer. The main effects run one after another in one SequentialVfxPlayer once
 * loading has ended.
 */
namespace Wizard.Battle.View.Vfx
{
	public class VfxWithLoadingSequential : VfxWithLoading
	{
		public override VfxBase LoadingVfx { get { return _parallelLoadingVfx; } }
		public override VfxBase MainVfx { get { return _sequentialMainVfx; } }

		/// <summary>
		/// Because this always reports true, the base Update never calls Play on the sequence; only
		/// the base Play does, and only when the loading player reports empty.
		/// </summary>
		protected override bool HasMainVfxStartedPlaying { get { return true; } }

		private readonly ParallelVfxPlayer _parallelLoadingVfx = ParallelVfxPlayer.Create();
		private readonly SequentialVfxPlayer _sequentialMainVfx = SequentialVfxPlayer.Create();

		protected VfxWithLoadingSequential() { }

		protected VfxWithLoadingSequential(params VfxBase[] vfxCollection )
		{
			foreach (var vfx in vfxCollection)
			{
				RegisterToMainVfx(vfx);
			}
		}

		public void RegisterToLoadingVfx(VfxBase vfxToRegister)
		{
			_parallelLoadingVfx.Register(vfxToRegister);
		}

		public void RegisterToMainVfx(VfxBase vfxToRegister)
		{
			_sequentialMainVfx.Register(vfxToRegister);
		}

		/// <summary>
		/// Splits a pair so that its main part waits for every registered loading effect, not just
		/// its own.
		/// </summary>
		public void RegisterVfxWithLoading(VfxWithLoading vfxWithLoadingToRegister)
		{
			_parallelLoadingVfx.Register(vfxWithLoadingToRegister.LoadingVfx);
			_sequentialMainVfx.Register(vfxWithLoadingToRegister.MainVfx);
		}

		public static VfxWithLoadingSequential Create(params VfxBase[] mainVfxCollection)
		{
			return new VfxWithLoadingSequential(mainVfxCollection);
		}
	}
}
