// Stand-in setting for the game's fixed server addresses: points them at the local game server
// (stubs/GameServer) instead.
using System;
using Cute;

namespace Wizard
{
    public static class LocalServerSetting
    {
        /// <summary>Environment variable naming the local server: host:port, e.g. 127.0.0.1:8410.</summary>
        public const string ENV_NAME = "GAME_SERVER";

        /// <summary>Applies the address of GAME_SERVER; false (and nothing changed) when it is not set.</summary>
        public static bool Apply()
        {
            string hostAndPort = Environment.GetEnvironmentVariable(ENV_NAME);
            if (string.IsNullOrEmpty(hostAndPort))
            {
                return false;
            }
            Apply(hostAndPort);
            return true;
        }

        /// <summary>
        /// Points every server address of SystemDefine, and the preferences already made from them,
        /// at the game server on hostAndPort (its paths: /app/, /patch/, /serverlist).
        /// </summary>
        public static void Apply(string hostAndPort)
        {
            SystemDefine._scheme = CustomPreference.eSchemeType.Http;
            SystemDefine._schemeCDN = CustomPreference.eSchemeType.Http;
            SystemDefine._applicationServerUrl = hostAndPort + "/app/";
            SystemDefine._resourceServerUrl = hostAndPort + "/patch/";
            SystemDefine._versionServerUrl = hostAndPort + "/patch/";
            SystemDefine._nodeServerUrl = hostAndPort;
            SystemDefine.nt_serverlist_content_url = "http://" + hostAndPort + "/serverlist";

            CustomPreference.SetScemeMode(SystemDefine._scheme);
            CustomPreference.SetScemeModeCDN(SystemDefine._schemeCDN);
            CustomPreference.SetApplicationServerURL(SystemDefine._applicationServerUrl);
            CustomPreference.SetResourceServerURL(SystemDefine._resourceServerUrl);
            CustomPreference.SetVersionUrl(SystemDefine._versionServerUrl);
            CustomPreference.SetNodeServerURL(SystemDefine._nodeServerUrl);
            CustomPreference.SetServerListURL(SystemDefine.nt_serverlist_content_url);
            // The addresses the code names elsewhere (the DNS service, share and id lists, socket
            // servers) go to the server stand-in too.
            UnityEngine.Networking.ServerRedirect.Target = hostAndPort;
        }
    }
}
