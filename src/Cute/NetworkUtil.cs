/*
 * Classifies result codes: 0 through 1000 and 2200 through 2299 count as system errors, so 1000
 * and 2250 qualify while -1 and 1001 do not.
 */
namespace Cute
{
    public static class NetworkUtil
    {
        public const int SYSTEM_ERROR_MAX = 1000;

        public static bool IsSystemError(int errorCode)
        {
            if (errorCode >= 0 && errorCode <= SYSTEM_ERROR_MAX)
            {
                return true;
            }
            if (2200 <= errorCode && errorCode <= 2299)
            {
                return true;
            }
            return false;
        }
    }
}
