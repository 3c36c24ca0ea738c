/*
 * A title step that is begun with Start and then polled through IsFinished and IsCanceled.
 */
namespace Wizard.Title
{
    public interface ITitleProc
    {
        bool IsFinished { get; }
        bool IsCanceled { get; }
        void Start();
    }
}
