// Stand-in for the Poco UI automation SDK's node: a node of the UI tree a dumper walks.
namespace Poco
{
    public abstract class AbstractNode
    {
    }
}
