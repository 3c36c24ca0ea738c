/*
 * Two kinds, Local and Arg, implicitly numbered 0 and 1.
 */
namespace MsgPack.Compiler
{
    public enum VariableType
    {
        Local,
        Arg
    }
}
