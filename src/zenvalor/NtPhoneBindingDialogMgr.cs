/*
 * Opens the phone-binding UI for a caller through a lazily created singleton. When
 * NtPhoneBindingData reports a bound phone, it shows the loading indicator, queries the binding on
 * the caller's coroutine runner and ends in a message popup. Otherwise it wraps a copy of the
 * given prefab in a close dialog and hands that dialog and the update callback to the
 * NtPhoneBindingDialog on the copy.
 */
using Cute;
using System;
using System.Text;
using UnityEngine;
using Wizard;

namespace Zenvalor
{
    public class NtPhoneBindingDialogMgr
    {
        /// <summary>
        /// Created on the first GetInstance call and then reused; the class holds no other state.
        /// </summary>
        private static NtPhoneBindingDialogMgr m_inst;

        private NtPhoneBindingDialogMgr() { }

        public static NtPhoneBindingDialogMgr GetInstance()
        {
            if (m_inst == null)
            {
                m_inst = new NtPhoneBindingDialogMgr();
            }
            return m_inst;
        }

        /// <summary>
        /// mb only supplies StartCoroutine, so the query stops if that object is destroyed or
        /// deactivated; obj is the panel prefab that gets copied.
        /// </summary>
        public void ShowBindingDialog(MonoBehaviour mb,GameObject obj, Action onUpdateCallBack = null)
        {
            if (NtPhoneBindingData.GetInstance().IsBindingPhone())
            {
                UIManager.GetInstance().createInSceneCenterLoading(false, false, true, null);

                string[] parameter = new string[1];

                NtPhoneQueryBindingTask pBindTask = new NtPhoneQueryBindingTask();

                // The single parameter slot is left null.
                pBindTask.SetParameter(parameter);

                // All three outcomes close the loading indicator. Success shows the stored number,
                // and both failure paths show the same error text.
                mb.StartCoroutine(Cute.Toolbox.NetworkManager.Connect(pBindTask, delegate (Cute.NetworkTask.ResultCode resultCode)
                {
                    UIManager.GetInstance().closeInSceneCenterLoading(true, false);

                    OnShowBingdingSuccessDialog();
                    return;
                }, delegate (Cute.NetworkTask.ResultCode resultCode)
                {
                    OnShowBingdingErrorDialog();

                    UIManager.GetInstance().closeInSceneCenterLoading(true, false);
                    return;
                }, delegate (int error)
                {
                    OnShowBingdingErrorDialog();

                    UIManager.GetInstance().closeInSceneCenterLoading(true, false);
                    return;
                }, true, false, true, true));
            }
            else
            {
                SystemText st = Wizard.Data.SystemText;
                DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
                dialog.SetTitleLabel(st.Get("NtBinding_002"));

                // Components are added to the copy, so the prefab asset itself is not changed.
                GameObject pRankDlg = GameObject.Instantiate(obj) as GameObject;

                dialog.SetObj(pRankDlg);
                NtPhoneBindingDialog pScript = pRankDlg.GetComponent<NtPhoneBindingDialog>();

                if (pScript == null)
                {
                    pScript = pRankDlg.AddComponent<NtPhoneBindingDialog>();
                }

                if (pScript != null)
                {
                    pScript.monUpdateCallBack = onUpdateCallBack;
                }

                dialog.SetSize(DialogBase.Size.S);

                // Gives the panel the dialog it closes after a bind reply.
                pScript.m_rootDialog = dialog;

                int depth1 = ZenvalorDpethMgr.GetInstance().GetDialogCorrectDetph();

                // The main dialog sits at the base depth; the popups raised by this class and the
                // panel go one or two steps above it.
                dialog.SetPanelDepth( depth1 );

                // Callback and root dialog are assigned before activation, so they are in place
                // before any button handler can run.
                pRankDlg.SetActive(true); 
            }
        }

        void OnShowBingdingErrorDialog()
        {
            SystemText st = Wizard.Data.SystemText;

            DialogBase ib1 = UIManager.GetInstance().CreateConfirmationDialog("", "", null, "");

            ib1.SetTitleLabel(st.Get("NtBinding_020"));

            int depth1 = ZenvalorDpethMgr.GetInstance().GetDialogCorrectDetph();

            string msg1 = st.Get("NtBinding_021");

            ib1.SetText(msg1, false);

            ib1.SetPanelDepth( depth1 + 1);
        }

        /// <summary>
        /// The text is the NtBinding_016 label, a colon and a line break, then the number from
        /// GetShieldPhoneNum, i.e. label + ":\n" + number.
        /// </summary>
        void OnShowBingdingSuccessDialog()
        {
            SystemText st = Wizard.Data.SystemText;

            DialogBase ib1 = UIManager.GetInstance().CreateConfirmationDialog("", "", null, "");

            ib1.SetTitleLabel(st.Get("NtBinding_020"));

            int depth1 = ZenvalorDpethMgr.GetInstance().GetDialogCorrectDetph();

            ib1.SetPanelDepth( depth1 + 1);

            string pNumber = NtPhoneBindingData.GetInstance().GetShieldPhoneNum();

            StringBuilder sb2 = new StringBuilder();
            sb2.Append(st.Get("NtBinding_016"));
            sb2.Append(":\n");
            sb2.Append(pNumber);

            ib1.SetText(sb2.ToString(), false);
        }
    }
}
