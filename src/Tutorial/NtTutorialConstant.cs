/*
 * Declares an empty public class NtTutorialConstant in the Tutorial namespace.
 */
namespace Tutorial
{
    public class NtTutorialConstant
    {
    }
}
