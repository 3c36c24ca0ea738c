/*
 * Phase lifecycle: Setup, Update with elapsed time and Teardown each return Vfx; Pause returns
 * nothing.
 */
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Phase
{
    /// <summary>フェーズ</summary>
    public interface IPhase
    {
        VfxBase Setup();
        VfxWith<IPhase> Update( float dt );
        VfxBase Teardown();
        void Pause();
    }
}
