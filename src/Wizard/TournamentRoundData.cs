/*
 * Holds one round's bracket data: its number, its cells and the match pairings shown on it.
 * CollectResourcePath walks the cells, skips null entries, and lets each cell append its emblem
 * path to the caller's list.
 */
using System.Collections.Generic;
using Wizard;

namespace Wizard {
    /// <summary>
    /// 1ラウンド分のトーナメント情報を格納するクラス
    /// </summary>
    public class TournamentRoundData {
        /// <summary>ラウンド番号</summary>
        public int RoundNo;

        /// <summary>各対戦のセル情報リスト</summary>
        public List<TournamentCellData> Cells;

        /// <summary>ラウンドに含まれる対戦組み合わせ</summary>
        public List<TournamentWatchData> Watchs;

        public bool IsExtraRound;


        public void CollectResourcePath(ref List<string> resourceList) {
            foreach (var cell in this.Cells) {
                if(cell != null) {
                    cell.CollectResourcePath(ref resourceList);
                }
            }
        }
    }
}
