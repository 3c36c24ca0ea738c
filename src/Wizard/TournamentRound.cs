/*
 * Builds and controls the on-screen objects for one bracket round. Setup stores the round data and
 * labels the round. It then clones the cell template once per cell and the watch template once per
 * match under the scroll view, and finally hides all cells. Watches are built after the cells
 * because each one searches the finished Cells list for its two players. The watch helpers return
 * early until Setup has filled Watchs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard;

namespace Wizard {
    public class TournamentRound : MonoBehaviour {
        [SerializeField] private UILabel _nameLabel;
        [SerializeField] private UIScrollView _scrollView;
        [SerializeField] private GameObject _originalCell;
        [SerializeField] private GameObject _originalWatch;

        [System.NonSerialized]
        public List<TournamentCell> Cells;

        [System.NonSerialized]
        public List<TournamentWatch> Watchs;

        public TournamentRoundData Data { get; private set; }
        public UIScrollView ScrollView { get { return _scrollView; } }

        /// <summary>セルが選択可能になったときにビューを制御するためのパネル参照</summary>
        public UIPanel ScrollBarPanel { private get; set; }
        public BoxCollider ScrollBarCollider { private get; set; }


        private void Start() {
            _originalCell.SetActive(false);
        }

        public void Setup(TournamentRoundData data, GatheringInfo info) {
            Data = data;
            _nameLabel.text = GetName(data);

            Cells = new List<TournamentCell>(data.Cells.Count);
            // The template is turned on only while cloning, so the copies take its active state
            // and come out active. It is turned off again afterwards.
            _originalCell.SetActive(true);
            foreach(var cellData in data.Cells) {
                var cell = NGUITools.AddChild(_scrollView.gameObject, _originalCell).GetComponent<TournamentCell>();
                cell.Setup(cellData);
                Cells.Add(cell);
            }
            _originalCell.SetActive(false);

            // This must come after the cell loop, because TournamentWatch.Setup looks up its two
            // cells in Cells by viewer id.
            Watchs = new List<TournamentWatch>(data.Watchs.Count);
            _originalWatch.SetActive(true);
            foreach(var watchData in data.Watchs) {
                var watch = NGUITools.AddChild(_scrollView.gameObject, _originalWatch).GetComponent<TournamentWatch>();
                watch.Setup(watchData, Cells, info);
                Watchs.Add(watch);
            }
            _originalWatch.SetActive(false);

            // Cells start hidden, and a caller shows them later with SetCellEnable(true).
            SetCellEnable(false);
        }

        private string GetName(TournamentRoundData data) {
            // The localized text is used as a format string with RoundNo as argument {0}.
            return string.Format(Wizard.Data.SystemText.Get("Gathering_Tournament_0003"), data.RoundNo);
        }

        public void SetCellEnable(bool isEnabled) {
            foreach(var cell in Cells) {
                cell.gameObject.SetActive(isEnabled);
            }
        }

        /// <summary>
        /// Hiding uses both zero alpha and a disabled collider, so the bar can't be seen or
        /// touched. ScrollBarPanel and ScrollBarCollider must be assigned before this is called.
        /// </summary>
        public void SetScrollBarEnable(bool isEnabled) {
            ScrollBarPanel.alpha = isEnabled ? 1.0f : 0.0f;
            ScrollBarCollider.enabled = isEnabled;
        }

        public void SetWatchAlpha(float alpha) {
            if(Watchs == null) {
                return;
            }

            foreach(var watch in Watchs) {
                watch.SetAlpha(alpha);
            }
        }

        public void SetWatchEnable(bool isEnabled) {
            if(Watchs == null) {
                return;
            }

            foreach(var watch in Watchs) {
                watch.SetEnable(isEnabled);
            }
        }

        /// <summary>
        /// Each watch re-centres between its two cells, so call this after the cells have been
        /// positioned.
        /// </summary>
        public void UpdateWatchPosition() {
            if(Watchs == null) {
                return;
            }

            foreach(var watch in Watchs) {
                watch.UpdatePosition();
            }
        }
    }
}
