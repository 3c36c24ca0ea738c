// The deck tasks import this namespace; none of its members are used by them.
namespace LovereUtil { }
