/*
 * Attack-restriction kinds; Null is 0 and Max, 5, sits after the four real kinds.
 */
namespace Wizard.Battle.UI
{
    public enum CantAttackType
    {
        Null,

        All,    // 全体への攻撃不可
        Class,  // クラスへの攻撃不可
        NotHasGuard,    // ガード持ちの配置数が0になっている状態で、クラスへ攻撃をできない
        Unit,   // ユニットへの攻撃不可

        Max,
    }
}
