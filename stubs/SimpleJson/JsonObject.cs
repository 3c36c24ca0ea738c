// Stand-in for the SimpleJson library: the game's files import the namespace and call none of it.
using System.Collections.Generic;

namespace SimpleJson
{
    public class JsonObject : Dictionary<string, object>
    {
    }
}
