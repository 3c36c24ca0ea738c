// Stand-in for the game's node (realtime) server, its replays: a network battle's record (both
// players as the battle started, and each side's messages in the order the node had them), kept
// for replay/info and replay/detail.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class NodeBattles
    {
        /// <summary>A kept battle: who played it, who went first, and what each side sent.</summary>
        public sealed class ReplayRecord
        {
            public long BattleId;
            public DateTime StartedAt;
            /// <summary>The battle kind of the matching queue (as "unlimited_free_battle").</summary>
            public string Kind = "";
            /// <summary>The players as BattleStart named them (PlayerInfo), the one who went first at 0.</summary>
            public readonly List<JsonObject> Players = new List<JsonObject>();
            /// <summary>The format code of the first player's deck (the client's Format + 1).</summary>
            public int DeckFormat;
            /// <summary>Each side's messages, as the watch playlist carries them: seq from 1, vid the sender.</summary>
            public readonly List<JsonObject> Plays = new List<JsonObject>();
            /// <summary>The viewer id of the winner once the battle has a result, else 0.</summary>
            public int WinnerViewerId;
            /// <summary>The players who reported the battle's end; its messages are kept until both did.</summary>
            public readonly HashSet<int> Reported = new HashSet<int>();

            public int ViewerId(int seat)
            {
                return Int(Players[seat], "viewerId");
            }
        }

        private readonly List<ReplayRecord> _replays = new List<ReplayRecord>();
        private readonly Dictionary<Battle, ReplayRecord> _recording = new Dictionary<Battle, ReplayRecord>();
        private long _nextReplayId = 1;

        /// <summary>The battle started: its record begins with both players as they were.</summary>
        private void RecordStart(Battle battle)
        {
            ReplayRecord record = new ReplayRecord { StartedAt = DateTime.UtcNow };
            long id;
            record.BattleId = long.TryParse(battle.Id, out id) ? id : _nextReplayId++;
            Matchmaking.Entry entry = _matching.Find(battle.Players[0].ViewerId);
            if (entry != null)
            {
                record.Kind = entry.Queue ?? "";
                record.DeckFormat = entry.Deck != null ? entry.Deck.Format : 0;
            }
            foreach (Player player in battle.Players)
            {
                record.Players.Add(PlayerInfo(player));
            }
            _recording[battle] = record;
        }

        /// <summary>A side's message, kept in the order the node had it, until both sides reported the battle's end.</summary>
        private void Record(Player player, string uri, JsonObject message)
        {
            ReplayRecord record;
            if (player.Battle == null || !_recording.TryGetValue(player.Battle, out record))
            {
                return;
            }
            JsonObject play = (JsonObject)message.DeepClone();
            play.Remove("pubSeq");
            play.Remove("try");
            play.Remove("uuid");
            play["seq"] = record.Plays.Count + 1;
            play["vid"] = player.ViewerId;
            record.Plays.Add(play);
        }

        /// <summary>
        /// A player's result as it reported its battle's end (the battle kind's finish): the first
        /// report gives the record its winner and lists it; the messages that follow are kept
        /// until the other has reported too.
        /// </summary>
        public void RecordResult(int viewerId, bool isWin)
        {
            lock (_lock)
            {
                KeyValuePair<Battle, ReplayRecord> recording = _recording.FirstOrDefault(r => r.Key.Players.Any(p => p.ViewerId == viewerId));
                ReplayRecord record = recording.Value;
                if (record == null)
                {
                    return;
                }
                if (record.WinnerViewerId == 0)
                {
                    Player other = recording.Key.Players.FirstOrDefault(p => p.ViewerId != viewerId);
                    record.WinnerViewerId = isWin || other == null ? viewerId : other.ViewerId;
                    _replays.Add(record);
                }
                record.Reported.Add(viewerId);
                if (record.Reported.Count >= record.Players.Count)
                {
                    _recording.Remove(recording.Key);
                }
            }
        }

        /// <summary>The finished battles the viewer played, the latest first.</summary>
        public List<ReplayRecord> FindReplays(int viewerId)
        {
            lock (_lock)
            {
                return _replays.Where(r => r.Players.Any(p => Int(p, "viewerId") == viewerId)).OrderByDescending(r => r.StartedAt).ToList();
            }
        }

        /// <summary>The finished battle of the id, or null.</summary>
        public ReplayRecord FindReplay(long battleId)
        {
            lock (_lock)
            {
                return _replays.FirstOrDefault(r => r.BattleId == battleId);
            }
        }

        /// <summary>The record's messages as the watch playlist carries them (a copy: the battle may still add to them).</summary>
        public JsonArray Playlist(ReplayRecord record)
        {
            lock (_lock)
            {
                return new JsonArray(record.Plays.Select(p => p.DeepClone()).ToArray());
            }
        }

        private static int Int(JsonObject info, string key)
        {
            int value;
            return int.TryParse(Text(info, key), out value) ? value : 0;
        }
    }
}
