// Stand-in for the Photon networking plug-ins and the ExitGames client library: the game's files import these namespaces and name only the Hashtable.
using System.Collections.Generic;

namespace Photon
{
    public class PunBehaviour : UnityEngine.MonoBehaviour
    {
    }
}

namespace PhotonDollActions
{
    public static class PhotonDollAction
    {
    }
}

namespace UnityPhoton.Network.Event
{
    public static class NetworkEvent
    {
    }
}

namespace ExitGames.Client.Photon
{
    /// <summary>The table of keys and values that Photon sends.</summary>
    public class Hashtable : Dictionary<object, object>
    {
    }
}
