// The network namespace some files import; its types are not part of this source.
namespace Wizard.Network { }
