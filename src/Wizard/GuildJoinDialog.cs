/*
 * Shows a join-guild confirmation with caller-supplied texts. Pressing the blue button sends a
 * join request for the guild, together with the isInvite flag, and then shows a result dialog
 * whose title depends on the returned guild status. Closing the join dialog destroys this host
 * object.
 */
using Cute;
using System;
using UnityEngine;
using Wizard.Scripts.Network.Data.TaskData.Guild;

namespace Wizard
{
    public class GuildJoinDialog : MonoBehaviour
    {
        public DialogBase Create(
            GuildDetailInfo guildInfo, 
            bool isInvite, 
            string titleText, 
            string bodyText, 
            string btnText, 
            Action onCloseConfirmationDialog = null)
        {
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose();

            dialog.SetTitleLabel(titleText);
            dialog.SetText(bodyText);
            dialog.SetSize(DialogBase.Size.S);
            dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
            dialog.SetButtonText(btnText);
            dialog.onPushButton1 = () =>
            {
                var task = new GuildJoinTask();
                task.SetParameter(guildInfo.GuildId, isInvite);
                
                StartCoroutine(Toolbox.NetworkManager.Connect(
                    task,
                    (code) =>
                    {
                        // The status is read from the task after the request returns.
                        ShowConfirmationJoinStatus(task.GuildStatus, onCloseConfirmationDialog);                     
                    }));
            };
            dialog.OnClose += () =>
            {
                Destroy(gameObject);
            };

            return dialog;
        }

        private void ShowConfirmationJoinStatus(GuildInfo.eGUILD_STATUS guildStatus, Action onCloseConfirmationDialog)
        {
            string titleText;
            // JOINING gets one title, and every other status gets the other.
            if (guildStatus == GuildInfo.eGUILD_STATUS.JOINING)
            {
                titleText = Data.SystemText.Get("Guild_Find_List_0025");
            }
            else
            {
                titleText = Data.SystemText.Get("Guild_Find_List_0026");
            }

            // The caller's callback runs when this result dialog closes, not when the join dialog
            // closes.
            UIManager.GetInstance().CreateConfirmationDialog(titleText).OnClose += onCloseConfirmationDialog;
        }
    }
}
