/*
 * Shows the chosen replay's details in the send-confirmation dialog by passing the item to its
 * ReplayContentView.
 */
using Cute;
using UnityEngine;
using static Cute.Toolbox;

namespace Wizard
{
    public class ChatReplaySendConfirmDialog : MonoBehaviour
    {
        [SerializeField]
        private ReplayContentView _replayInfoView;

        public void SetData(string ownName, long ownEmblemId, ReplayInfoItem replayInfoItem)
        {
            _replayInfoView.SetData(replayInfoItem);
        }
    }
}
