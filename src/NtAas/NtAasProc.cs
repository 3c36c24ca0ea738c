/*
 * Login-time anti-addiction step. With the flag open, it installs a one-off info handler and
 * starts pinging and counting. The first result either finishes the step, possibly after an
 * acknowledged error dialog, or cancels it behind a limit dialog. The handler then hands the slot
 * to CheckAasInfo when limits apply, or clears it and stops pinging. With the flag closed, it
 * stops pinging and finishes at once.
 */
using Wizard;

namespace NtAas
{
    public class NtAasProc : Wizard.Title.ITitleProc
    {
        public bool IsFinished { get; private set;}

        public bool IsCanceled {get; private set;}

        public NtAasProc()
        {
            
        }

        public void Start()
        {
            NtAasManager manager = NtAasManager.GetInstance();
            if (manager.IsAAsFlagOpen())
            {
                this.IsFinished = false;
                this.IsCanceled = false;

                // Installed before StartOnlinePing so the first ping result already finds it.
                manager.AASinfoReturnCallback = () =>
                {
                    if (manager.IsCanPlayGame())
                    {
                        if (manager.IsAasError())
                        {
                            if (UIManager.GetInstance().isOpenLoading())
                            {
                                UIManager.GetInstance().closeInSceneLoading(true);
                            }
                            manager.CreateDialogAasError(() =>
                            {
                                this.IsFinished = true;
                            });
                        }
                        else
                        {
                            this.IsFinished = true;
                        }
                    }
                    else // 无法运行游戏，弹出限时宵禁提示
                    {
                        this.IsCanceled = true;
                        UIManager.GetInstance().closeInSceneLoading(true);
                        manager.ShowAasDialog(true);
                    }

                    // Runs after either branch, so even a canceled step leaves CheckAasInfo
                    // watching later results when limits apply.
                    if (manager.IsNeedAasControl())
                    {
                        manager.AASinfoReturnCallback = manager.CheckAasInfo;
                    }
                    else
                    {
                        manager.AASinfoReturnCallback = null;
                        manager.StopOnlinePing();
                    }
                };

                manager.StartOnlinePing();
                manager.StartToCountTime();
            }
            else
            {
                manager.StopOnlinePing();
                this.IsFinished = true;
            }
        }
    }
}
