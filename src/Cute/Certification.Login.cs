using System.Collections;

namespace Cute
{
    public partial class Certification
    {
        /// <summary>
        /// Logs in: signs up first when the device has no viewer id yet, then runs the game start
        /// check, which marks the boot network done when it succeeds.
        /// </summary>
        public IEnumerator Login()
        {
            NetworkManager networkManager = Toolbox.NetworkManager;
            if (string.IsNullOrEmpty(Udid))
            {
                Initialize();
            }

            if (ViewerId == 0)
            {
                SignUpTask signUpTask = new SignUpTask();
                signUpTask.SetParameter();
                yield return networkManager.StartCoroutine(networkManager.Connect(signUpTask));
                if (ViewerId == 0)
                {
                    yield break;
                }
            }

            GameStartCheckTask checkTask = new GameStartCheckTask();
            checkTask.SetParameter();
            yield return networkManager.StartCoroutine(networkManager.Connect(checkTask, (result) =>
            {
                if (Toolbox.BootNetwork != null)
                {
                    Toolbox.BootNetwork.IsDoneGameStartCheck = true;
                }
            }));
        }
    }
}
