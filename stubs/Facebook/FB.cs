// Stand-in for the Facebook SDK (Facebook.Unity): no Facebook account is signed in here.
namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsLoggedIn
        {
            get { return false; }
        }
    }
}
