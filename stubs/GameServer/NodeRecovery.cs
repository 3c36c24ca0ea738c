// Stand-in for the game's node (realtime) server, its part in a battle resumed after the program's
// end cut it off on one side: the battle's messages so far, for the resumed side to play again.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class NodeBattles
    {
        /// <summary>
        /// The viewer's battle begun and not yet over, as its recovery plays it again (play_list):
        /// the watch's playlist of its messages so far, its start timed (microseconds since 1970); null
        /// when there is none.
        /// </summary>
        public JsonObject RecoveryPlayList(int viewerId)
        {
            lock (_lock)
            {
                KeyValuePair<Battle, ReplayRecord> recording = _recording.FirstOrDefault(r => r.Key.Players.Any(p => p.ViewerId == viewerId));
                if (recording.Value == null)
                {
                    return null;
                }
                JsonArray playlist = Playlist(recording.Key, recording.Value, 0);
                playlist[0]["time"] = (recording.Value.StartedAt - DateTime.UnixEpoch).Ticks / 10;
                return new JsonObject { ["uri"] = "Watch", ["playlist"] = playlist };
            }
        }
    }
}
