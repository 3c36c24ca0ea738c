/*
 * Fills one reusable replay-list row: it creates the replay detail view once and rebinds the send
 * button to the current item's callback on each SetData call.
 */
using Cute;
using System;
using UnityEngine;
using static Cute.Toolbox;

namespace Wizard
{
    public class ChatReplayListDialogContent : MonoBehaviour
    {
        [SerializeField]
        private ReplayContentView   _prefabReplayInfoView;
        [SerializeField]
        private GameObject          _rootReplayInfoView;
        [SerializeField]
        private UIButton            _btnReplaySend;

        private ReplayContentView   _replayInfoView;

        public void SetData(ReplayInfoItem replayInfoItem, Action onClickReplaySend)
        {
            if (_replayInfoView == null)
            {
                // The detail view is instantiated only on the first SetData call. Later calls
                // reuse it when the row is bound to another item.
                _replayInfoView = NGUITools.AddChild(_rootReplayInfoView, _prefabReplayInfoView.gameObject).GetComponent<ReplayContentView>();
            }
            _replayInfoView.SetData(replayInfoItem);

            // 送信ボタンが押された処理
            _btnReplaySend.onClick.Clear();
            // The click list is cleared before the new handler is added, so a reused row fires
            // only the callback of its current item.
            _btnReplaySend.onClick.Add(new EventDelegate(() =>
            {
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
                onClickReplaySend.Call();
            }));
        }
    }
}
