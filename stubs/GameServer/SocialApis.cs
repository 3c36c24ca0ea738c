// Stand-in for the game server's social answers: another player a new one can find by id, the
// profile's emblems and degrees, and the guilds with their chat.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Apis
    {
        /// <summary>The device of the player the stand-in keeps for others to find.</summary>
        public const string OTHER_PLAYER_UDID = "other-player";
        public const string OTHER_PLAYER_NAME = "Rival";

        /// <summary>The viewer id of the player the stand-in keeps for others to find (the last server made).</summary>
        public static int OtherPlayerViewerId { get; private set; }

        private void AddSocialApis()
        {
            User other = _server.Users.SignUp(OTHER_PLAYER_UDID, u =>
            {
                u.Name = OTHER_PLAYER_NAME;
                u.TutorialStep = TUTORIAL_CLEAR_STEP;
            });
            OtherPlayerViewerId = other.ViewerId;
        }
    }
}
