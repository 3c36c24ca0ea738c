// Stand-in for the game's servers, run on its own: GameServer [port] [state file].
// The port also comes from GAME_SERVER_PORT (default 8410), the state file from GAME_SERVER_STATE; the
// tutorial step a new account starts at from GAME_SERVER_TUTORIAL_STEP (1, the tutorial's first, unless set; 100: the
// tutorial done, as the start's own).
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public const int DefaultPort = 8410;

        public static int Main(string[] args)
        {
            int port = DefaultPort;
            string portText = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
            if (!string.IsNullOrEmpty(portText) && !int.TryParse(portText, out port))
            {
                Console.Error.WriteLine("port is no number: " + portText);
                return 2;
            }
            string stateFile = args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("GAME_SERVER_STATE");

            using (Server server = new Server(port, null, stateFile))
            {
                if (!int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_TUTORIAL_STEP"), out int tutorialStep))
                {
                    tutorialStep = 1;
                }
                server.NewUserTutorialStep = tutorialStep;
                server.Start();
                Console.WriteLine("game server on http://" + server.HostAndPort + "/");
                ManualResetEvent stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    stop.Set();
                };
                stop.WaitOne();
            }
            return 0;
        }
    }
}
