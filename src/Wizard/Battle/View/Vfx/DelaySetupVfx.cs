/*
 * Postpones building the wrapped effect until Play and then forwards each Update to it; before
 * Play it reports not finished, and afterwards it finishes when the created effect does.
 */
using System;
using System.Collections.Generic;

namespace Wizard.Battle.View.Vfx
{
	public class DelaySetupVfx : VfxBase
	{
		private readonly Func<VfxBase> _createVfx;
		private VfxBase _vfx;

		public override bool IsEnd => _vfx != null && _vfx.IsEnd;

		public DelaySetupVfx(Func<VfxBase> createVfx)
		{
			_createVfx = createVfx;
		}

		public override void Update(float dt, List<IEffectVfx> effectVfxList)
		{
			base.Update(dt, effectVfxList);

			if(_vfx == null)
			{
				return;
			}

			_vfx.Update(dt, effectVfxList);
		}

		public override void Play()
		{
			base.Play();

			_vfx = _createVfx();
			_vfx.Play();
		}
	}
}
