namespace Wizard.Battle
{
    /// <summary>バトルするカードを一意に特定するためのIF。</summary>
    public interface IBattleCardUniqueID
    {
        /// <summary>プレイヤーが所有しているカード。</summary>
        bool IsPlayer { get; }
        /// <summary>プレイヤーが所有しているカードの場合はプレイヤーのデッキのインデックス。
        /// 敵が所有しているカードの場合は-1。</summary>
        int Index { get; }
    }
}
