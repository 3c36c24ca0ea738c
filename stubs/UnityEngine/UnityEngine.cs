// Stand-in for the Unity engine (UnityEngine.dll): written from the game's calls, nothing is drawn.
namespace UnityEngine
{
}
