// Stand-in for the UniRx reactive extensions: the game's files import the namespace and call none of it.
namespace UniRx
{
    /// <summary>The value of a stream that carries no data.</summary>
    public struct Unit
    {
    }
}
