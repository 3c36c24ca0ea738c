/*
 * Places and drives a button for spectating one match in a round. Setup finds the two cells whose
 * ViewerId matches the pairing and keeps their transforms and the rule's battle parameter. It also
 * registers Watch as the click handler. UpdatePosition keeps the button at the midpoint of those
 * cells. Watch plays a confirm sound and starts joining the match's room as a spectator.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard;
using Wizard.RoomMatch;

namespace Wizard {
    /// <summary>
    /// 対戦風景観戦のためのオブジェクト
    /// </summary>
    public class TournamentWatch : MonoBehaviour {
        [SerializeField] private UIButton _watchButton;
        [SerializeField] private UIPanel _panel;
        [SerializeField] private BoxCollider _collider;

        public TournamentWatchData Data { get; private set; }

        private Transform _cellTransform0;
        private Transform _cellTransform1;
        private BattleParameter _battleParameter;

        public void Setup(TournamentWatchData data, List<TournamentCell> roundCells, GatheringInfo info) {
            Data = data;
            // Both viewer ids must match a cell in this round. With no match, FirstOrDefault
            // yields null and the .transform access fails.
            _cellTransform0 = roundCells.FirstOrDefault((c) => c.Data.ViewerId == data.ViewerId0).transform;
            _cellTransform1 = roundCells.FirstOrDefault((c) => c.Data.ViewerId == data.ViewerId1).transform;

            _watchButton.onClick.Add(new EventDelegate(Watch));

            _battleParameter = info.Rule.BattleParameterInstance;
        }

        public void SetEnable(bool isEnabled) {
            _collider.enabled = isEnabled;
        }

        public void SetAlpha(float alpha) {
            _panel.alpha = alpha;
        }

        public void UpdatePosition() {
            // Example: cells at (0, 100, 0) and (0, -100, 0) place the button at (0, 0, 0).
            transform.localPosition = (_cellTransform0.localPosition + _cellTransform1.localPosition) * 0.5f;
        }

        public void Watch() {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

            // 観戦室に入室
            var param = new RoomConnectController.InitializeParameter(RoomConnectController.PositionMode.WATCHER, _battleParameter, Data.RoomId.ToString());
            param.IsGathering = true;
            // The coroutine runs on the UIManager instance, so its lifetime follows that object
            // rather than this button.
            UIManager.GetInstance().StartCoroutine(GatheringUtility.JoinRoom(param, ""));
        }
    }
}
