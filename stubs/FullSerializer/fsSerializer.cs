// Stand-in for the FullSerializer JSON serializer: the game's file imports the namespace and calls none of it.
namespace FullSerializer
{
    public class fsSerializer
    {
    }
}
