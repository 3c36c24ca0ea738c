namespace Wizard.Title
{
    /// <summary>
    /// Title step that goes on only while the account service still holds the login: a logout
    /// that arrived after the title screen's login cancels the setup.
    /// </summary>
    public class NtLogoutCheckProc : ITitleProc
    {
        public bool IsFinished { get; private set; }
        public bool IsCanceled { get; private set; }

        public void Start()
        {
            if (UnisdkMgr.GetInstance().gameStatus == UnisdkMgr.GameStatus.LOGIN)
            {
                IsFinished = true;
            }
            else
            {
                IsCanceled = true;
            }
        }
    }
}
