/*
 * Shows the player's earlier master ranking seasons in a scrolling close dialog. Open needs more
 * than one history entry for the current format, because entry 0 is the current season, which
 * MasterMenu shows. Init builds one item for each remaining entry. The panel's own object is then
 * placed inside the dialog, and IsOpened is set, which MasterMenu's swipe check reads. Closing
 * destroys the items, restores the transform and hides the panel. Init also writes
 * Data.CurrentFormat, which MasterMenu shares.
 */
using System.Collections.Generic;
using UnityEngine;
using Wizard.Scripts.Network.Data.TableData.Ranking;

namespace Wizard.UI.Profile
{
    public class PastMasterRanking : MonoBehaviour
    {
        [SerializeField] PastMasterRankingItem _partsItem;
        [SerializeField] UIScrollView _scrollView;

        public bool IsOpened { get; private set; }

        void Awake()
        {
            // This is a template. Init clones it under the scroll view for each season.
            _partsItem.gameObject.SetActive(false);
        }

        public void Init(Format inFormat)
        {
            Data.CurrentFormat = inFormat;

            List<MyMasterRanking> myPastHistories = Data.RankingMasterMyHistories[(int)Data.CurrentFormat].rankingHistories;

            // The loop starts at 1 to skip the current season.
            for (int i = 1; i < myPastHistories.Count; i++)
            {
                MyMasterRanking ranking = myPastHistories[i];

                PastMasterRankingItem item = NGUITools.AddChild(_scrollView.gameObject, _partsItem.gameObject).GetComponent<PastMasterRankingItem>();
                item.gameObject.SetActive(true);

                item.Setup(ranking);
            }
        }

        public void Open()
        {
            if (Data.RankingMasterMyHistories[(int)Data.CurrentFormat].rankingHistories.Count > 1)
            {
                Init(Data.CurrentFormat);

                // SetObj places this object in the dialog. The saved transform is put back on
                // close.
                TransformBackup backup = new TransformBackup();
                backup.Save(transform);

                SystemText text = Data.SystemText;

                DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
                dialog.SetSize(DialogBase.Size.M);
                dialog.SetTitleLabel(text.Get("Profile_0021"));
                dialog.SetButtonLayout(DialogBase.ButtonLayout.CloseBtn);
                dialog.AddVScrollBar(_scrollView);

                dialog.OnClose = () =>
                {
                    // Items are destroyed on close so that reopening builds the list fresh without
                    // duplicates; the lookup finds only active items, so it runs while still shown.
                    DestroyRankingList();

                    backup.Restore(transform);
                    gameObject.SetActive(false);

                    IsOpened = false;
                };

                dialog.SetObj(gameObject, transform.localPosition);

                gameObject.SetActive(true);

                _scrollView.GetComponent<FlexibleGrid>().Reposition();

                _scrollView.ResetPosition();

                IsOpened = true;
            }
            else
            {
                // With one history entry or none, only a message is shown.
                UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Profile_0025"), "", null, "");
            }
        }

        private void DestroyRankingList()
        {
            var currentList = _scrollView.gameObject.GetComponentsInChildren<PastMasterRankingItem>();

            foreach (var item in currentList)
            {
                Destroy(item.gameObject);
            }
        }
    }
}
