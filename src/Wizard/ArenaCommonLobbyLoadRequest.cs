/*
 * Describes an asset load for the arena lobby; the constructor starts the name list empty so
 * callers can add to it directly, and the callback marks when loading ends.
 */
using System;
using System.Collections.Generic;

namespace Wizard
{
    public class ArenaCommonLobbyLoadRequest
    {
        public ArenaCommonLobbyLoadRequest()
        {
            LoadAssetList = new List<string>();
        }

        public List<String> LoadAssetList{ get; set; }
        public Action LoadEndCallback { get; set; }
    }
}
