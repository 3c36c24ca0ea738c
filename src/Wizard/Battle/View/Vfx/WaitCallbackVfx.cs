/*
 * An effect that keeps running until outside code calls Callback.
 */
namespace Wizard.Battle.View.Vfx
{/// <summary>
 /// コールバック呼ぶまで終わらない
 /// </summary>
    public class WaitCallbackVfx : VfxBase
    {
        public void Callback()
        {
            IsEnd = true;
        }
    }
}
