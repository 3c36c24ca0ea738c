/*
 * Runs a loading effect and then a main effect, and counts as ended only when both have. Play
 * starts the loading effect, or the main effect directly if the loading one is empty. Update
 * drives the loading effect until it ends, then starts the main effect once and updates it on
 * later frames.
 */
namespace Wizard.Battle.View.Vfx
{
	public class VfxWithLoading : VfxBase
	{
		//NOTE: このクラスは VfxBase を浅く継承させているので、 NullVfx, NotEmptyNullVfx は外部から使ってはいけない

		public virtual VfxBase LoadingVfx { get; private set; }
		public virtual VfxBase MainVfx { get; private set; }

		protected virtual bool HasMainVfxStartedPlaying { get; private set; }

		public override bool IsEnd
		{
			get
			{
				// The parameterless constructor sets neither property, so subclasses that use it
				// override both, as VfxWithLoadingSequential does.
				return LoadingVfx.IsEnd && MainVfx.IsEnd;
			}
		}

		protected VfxWithLoading() { }

		protected VfxWithLoading(VfxBase loadingVfx, VfxBase mainVfx)
		{
			LoadingVfx = loadingVfx;
			MainVfx = mainVfx;
		}

		public override void Play()
		{
			base.Play();

			if (LoadingVfx.IsVfxNonEmpty())
			{
				LoadingVfx.Play();
			}
			else
			{
				StartPlayingMainVfx();
			}
		}

		public override void Update(float dt, System.Collections.Generic.List<IEffectVfx> effectVfxList)
		{
			base.Update(dt, effectVfxList);

			if (!LoadingVfx.IsEnd)
			{
				LoadingVfx.Update(dt, effectVfxList);
			}
			else
			{ //NOTE: エラーでも、ロード終了でも、同じ挙動だと思うため、IsLoadErrorみたいなの確認しない
				if (HasMainVfxStartedPlaying)
				{
					MainVfx.Update(dt, effectVfxList);
				}
				else
				{
					StartPlayingMainVfx();
				}
			}
		}

		private void StartPlayingMainVfx()
		{
			// The flag is set first, so the next Update updates the main effect instead of
			// starting it again.
			HasMainVfxStartedPlaying = true;
			MainVfx.Play();
		}

		public static VfxWithLoading Create(VfxBase loadingVfx, VfxBase mainVfx)
		{
			return new VfxWithLoading(loadingVfx, mainVfx);
		}

		public static VfxWithLoading Create(VfxBase mainVfx)
		{
			return new VfxWithLoading(NullVfx.GetInstance(), mainVfx);
		}
	}
}
