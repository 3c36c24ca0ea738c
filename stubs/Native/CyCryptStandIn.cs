// Stand-in for the native library "CyCrypt" (the imports of Wizard.SetUp): the text is handed back as it came.
namespace NativeStandIns
{
    public static class CyCrypt
    {
        public static string EncodePost(string input, string opt)
        {
            return input;
        }

        public static string DecodePost(string input, string opt)
        {
            return input;
        }
    }
}
