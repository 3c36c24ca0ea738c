// Stand-in for the SimpleJSON parser: the game's files import the namespace and call none of it.
namespace SimpleJSON
{
    public abstract class JSONNode
    {
    }
}
