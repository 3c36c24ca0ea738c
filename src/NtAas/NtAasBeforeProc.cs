/*
 * With the anti-addiction flag open, this recreates or resets the ping component, sends a
 * keep-live ping at once with time counting paused, and finishes when the next info result
 * arrives, stopping pings if no limits apply. With the flag closed it stops pinging and finishes
 * immediately.
 */
namespace NtAas
{
    public class NtAasBeforeProc: Wizard.Title.ITitleProc
    {
        public bool IsFinished { get; private set;}

        public bool IsCanceled { get; private set;}

        public NtAasBeforeProc()
        {

        }

        public void Start()
        {
            NtAasManager manager = NtAasManager.GetInstance();
            if (manager.IsAAsFlagOpen())
            {
                // ReLoginGame creates the ping component, so it has to run before StartOnlinePing,
                // which does nothing while no component exists.
                manager.ReLoginGame();
                manager.StartOnlinePing();
                manager.StopToCountTime();

                manager.AASinfoReturnCallback = () =>
                {
                    manager.AASinfoReturnCallback = null;
                    if (!manager.IsNeedAasControl())
                    {
                        manager.StopOnlinePing();
                    }
                    IsFinished = true;
                };
            }
            else
            {
                manager.StopOnlinePing();
                IsFinished = true;
            }
        }
    }
}
