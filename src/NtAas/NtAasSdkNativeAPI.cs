/*
 * Declares NtAasSdkNativeAPI, a public class with no members.
 */
namespace NtAas
{
    public class NtAasSdkNativeAPI
    {
    }
}
