/*
 * Passed to ICardVfxCreator.CreateProtectionStart to choose which of four protection kinds is
 * shown.
 */
namespace Wizard.Battle.View.Vfx
{
    public enum ProtectionColorType
    {
        /// <summary>ダメージカット.</summary>
        DamageCut,
        /// <summary>愛「不壊」.</summary>
        Indestructible,
        /// <summary>恋「無効化」.</summary>
        MultiInvalid,
        /// <summary>ダメージ反射.</summary>
        DamageReflection
    }
}
