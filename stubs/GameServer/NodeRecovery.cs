// Stand-in for the game's node (realtime) server, its part in a battle resumed after the program's
// end cut it off on one side: the battle's messages so far, for the resumed side to play again, and
// the retire of a side that gave it up.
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

        /// <summary>The viewer gave up its battle (its recovery aborted): its opponent is told, as of a retire it sent.</summary>
        public void Retire(int viewerId)
        {
            List<KeyValuePair<NodeSession, JsonObject>> sends = new List<KeyValuePair<NodeSession, JsonObject>>();
            lock (_lock)
            {
                Battle battle = _recording.Keys.FirstOrDefault(b => b.Players.Any(p => p.ViewerId == viewerId));
                if (battle != null)
                {
                    Handle(battle.Players.First(p => p.ViewerId == viewerId), "Retire", new JsonObject { ["uri"] = "Retire", ["viewerId"] = viewerId, ["bid"] = battle.Id, ["cat"] = 1 }, sends);
                }
            }
            foreach (KeyValuePair<NodeSession, JsonObject> send in sends)
            {
                send.Key.Emit("synchronize", NodeCodec.Pack(send.Value));
            }
        }
    }
}
