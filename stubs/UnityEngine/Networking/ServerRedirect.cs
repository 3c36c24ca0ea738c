// The engine stand-in's setting of where the game's servers are: while Target is set, a request to any host
// but this machine goes to Target instead (plain HTTP or WebSocket), keeping its path and query.
using System;

namespace UnityEngine.Networking
{
    public static class ServerRedirect
    {
        /// <summary>host:port of the server stand-in, or null to leave addresses as they are.</summary>
        public static string Target;

        public static Uri Apply(Uri uri)
        {
            if (string.IsNullOrEmpty(Target) || !uri.IsAbsoluteUri || uri.IsFile || uri.IsLoopback)
            {
                return uri;
            }
            Uri target = new Uri("http://" + Target);
            UriBuilder redirected = new UriBuilder(uri);
            redirected.Host = target.Host;
            redirected.Port = target.Port;
            redirected.Scheme = uri.Scheme == "https" ? "http" : uri.Scheme == "wss" ? "ws" : uri.Scheme;
            return redirected.Uri;
        }
    }
}
