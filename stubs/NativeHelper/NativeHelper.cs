// Stand-in for the NativeHelper native plug-in's namespace; the boot code names it but calls nothing in it.
namespace NativeHelper
{
}
