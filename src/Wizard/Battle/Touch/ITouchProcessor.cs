/*
 * Touch handler lifecycle: Start, Update with elapsed time and camera, End, polled via CheckIsEnd.
 */
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Touch
{
    /// <summary>タッチ操作をするプロセッサ</summary>
    public interface ITouchProcessor
    {
        VfxBase Start();
        VfxBase Update( float dt, UnityEngine.Camera camera );
        VfxWith< ITouchProcessor > End();
        bool CheckIsEnd();
    }
}
