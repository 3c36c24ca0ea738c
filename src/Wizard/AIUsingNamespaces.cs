// Namespaces the AI files import; nothing of theirs is in use.
namespace Extension
{
}

namespace Schema
{
}

namespace WhenPlayTeffects
{
}

namespace Wizard.Memory
{
}

namespace Wizard.Battle.View.Anim
{
}
