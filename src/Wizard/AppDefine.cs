namespace Wizard
{
    public static class AppDefine
    {
        /// <summary>The result code of an API call that succeeded.</summary>
        public const int CuteApiResutlCodeSuccess = 1;
    }
}
