/*
 * Declares AI enums, all implicitly numbered from zero: nine categories starting at ALL, six
 * operation types ending in UNKNOWN, and four damage types starting at All.
 */
using Extension;

namespace Wizard
{
    public enum AICategory
    {
        ALL,
        ELF,
        ROYAL,
        WITCH,
        DRAGON,
        NECROMANCE,
        VAMPIRE,
        BISHOP,
        NEMESIS
    }

    public enum AIOperationType
    {
        ATTACK,
        EVOLVE,
        PLAY,
        FUSION,
        TURNEND,
        UNKNOWN
    }

    public enum AIDamageType
    {
        All,
        Attack,
        Skill,
        Spell,
    }
}
