// Stand-in for the DOTween tweening plug-in (DG.Tweening): the game's files import the namespace and call none of it.
namespace DG.Tweening
{
    public static class DOTween
    {
    }
}
