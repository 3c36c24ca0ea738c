// Stand-in for the game server's store of the logs the clients send (trace, alert and settings logs).
using System.Collections.Generic;

namespace GameServer
{
    public sealed class ClientLogs
    {
        public sealed class Entry
        {
            public int ViewerId;
            public string Api;
            public string Text;
        }

        private readonly List<Entry> _entries = new List<Entry>();

        public void Add(int viewerId, string api, string text)
        {
            lock (_entries)
            {
                _entries.Add(new Entry { ViewerId = viewerId, Api = api, Text = text });
            }
        }

        /// <summary>The logs received so far, oldest first.</summary>
        public List<Entry> All()
        {
            lock (_entries)
            {
                return new List<Entry>(_entries);
            }
        }
    }
}
