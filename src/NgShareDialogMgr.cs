/*
 * Opens the share dialog through a lazily created singleton. The NtShareUI prefab is loaded once
 * into a static cache; each ShowShareDialog call wraps a fresh instance in a new base dialog at
 * panel depth 2000 and hands the share params to its NtRankingShareDialog, drawn one depth above.
 */
using UnityEngine;
using System;
using Wizard;
using Zenvalor;

public class NgShareDialogMgr
{
    private static NgShareDialogMgr m_inst;
    /// <summary>
    /// Static cache so Resources.Load runs only on the first dialog.
    /// </summary>
    private static UnityEngine.Object mShareDilaogInst;
    private NgShareDialogMgr()
    {
    }

    public static NgShareDialogMgr getInstance()
    {
        if (m_inst == null)
        {
            m_inst = new NgShareDialogMgr();
        }

        return m_inst;
    }

    //开启分享对话框
    public void ShowShareDialog(NgShareParams curParams)
    {
        if (mShareDilaogInst == null)
        {
            mShareDilaogInst = Resources.Load("Prefab/Zenvalor/NtShareUI");
        }

        // Each call creates a new dialog and prefab instance; earlier ones are not reused.
        DialogBase baseDialog = UIManager.GetInstance().CreateDialogClose(false);

        GameObject go = UnityEngine.Object.Instantiate(mShareDilaogInst) as GameObject;

        SystemText st = Data.SystemText;

        baseDialog.SetObj(go);
        baseDialog.SetSize(DialogBase.Size.S);
        baseDialog.SetTitleLabel(st.Get("NtShare_001"));
        int startDepth = 2000;
        baseDialog.SetPanelDepth(startDepth);
        baseDialog.SetBackViewPosition(Vector3.back);

        var shareUI = go.GetComponent<NtRankingShareDialog>();

        // Without the component the dialog still opens, but no params or depth are set on the
        // content.
        if (shareUI != null)
        {
            shareUI.SetDepth(startDepth + 1);
            shareUI.SetBaseDialog(baseDialog);
            shareUI.SetShareParams(curParams);
        }

        go.SetActive(true);
    }
}
