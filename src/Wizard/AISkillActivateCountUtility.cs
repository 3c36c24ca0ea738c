/*
 * Holds one shared integer constant, -1, for skill activation counts.
 */
namespace Wizard
{
    public static class AISkillActivateCountUtility
    {
        public const int NONE_LIMIT_ACTIVATE_COUNT = -1;
    }
}
