/*
 * Chooses how a battle simulation picks among candidate choices.
 */
using System;
namespace Wizard.Battle.Operation
{
    /// <summary>バトルシミュレーションの候補選択方式を定めた列挙型</summary>
    public enum SimulationSelection
    {
        Random,     // ランダムに選択
        All,        // ランダムではなく全パターン選択
        None,       // 何もしない
    }
}
