/*
 * Holds the display state of one slot in a tournament bracket, linked to its parent and child
 * slots and to the round that owns it. The emblem asset path is built from EmblemId through
 * ResourcesManager. GetEmblemPath and CollectResourcePath pass different boolean flags for the
 * same asset type.
 */
using static Cute.Toolbox;
using System.Collections.Generic;

namespace Wizard {
    /// <summary>
    /// UIとしてのState
    /// トーナメント表の見た目を制御するためのデータ格納用クラス
    /// </summary>
    public class TournamentCellData {
        /// <summary>セルの状態</summary>
        public enum CellState {
            Blank,      // 空のセル
            Unresolved, // デフォルト
            Active,     // 対戦相手がたまり、試合進行可
            Win,        // 勝利
            Lose,       // 敗北
            LoseByDefault // 不戦敗
        }

        public enum LineType {
            Down,
            Up
        }

        /// <summary>このセルの状態</summary>
        public CellState State;

        /// <summary>このセルが上に配置されるか下に配置されるか</summary>
        public LineType Line;

        /// <summary>優勝者か</summary>
        public bool IsChampion;

        /// <summary>トーナメントの最終ラウンドのトップであるか</summary>
        public bool IsTerminal;

        public bool IsPreExtra;

        /// <summary>プレイヤーエンブレムID</summary>
        public long EmblemId;

        public string GetEmblemPath() {
            return ResourcesManager.GetAssetTypePath(this.EmblemId.ToString(), Cute.ResourcesManager.AssetLoadPathType.Emblem_S, true);
        }


        /// <summary>プレイヤー名</summary>
        public string Name;

        /// <summary>親セル</summary>
        public TournamentCellData Parent;

        /// <summary>子セル</summary>
        public TournamentCellData[] Children;

        /// <summary>セルが属するラウンド</summary>
        public TournamentRoundData Round;

        /// <summary>
        /// Matched against TournamentWatchData.ViewerId0 and ViewerId1 to find this cell's view
        /// when a watch button is placed.
        /// </summary>
        public int ViewerId;

        public bool IsFinalMatchReset;

        /// <summary>
        /// Appends rather than replaces, so one caller-owned list can gather the paths of every
        /// cell in every round.
        /// </summary>
        public void CollectResourcePath(ref List<string> resourceList) {
            resourceList.Add(ResourcesManager.GetAssetTypePath(this.EmblemId.ToString(), Cute.ResourcesManager.AssetLoadPathType.Emblem_S, false));
        }
    }
}
