/*
 * Supplies the two-pick class choice step with its UI root, its asset list, the candidate classes
 * from Data.TwoPickInfo and chaos deck text from ChaosUtil, and sends the chosen class through the
 * arena class choose task.
 */
using Wizard;
using System.Collections.Generic;
using UnityEngine;
using Network.ArenaClassChooseResultData;
using Wizard.Scripts.Network.Data.TaskData.Arena.TwoPick;
using Wizard.Scripts.Network.Data.TableData.Arena.TwoPick;

/// <summary>
/// 画面UIに表示するクラス選択画面の制御を行う
/// </summary>
public class TwoPickUIClassSelect : TwoPickClassSelectBase
{
    protected override GameObject GetUIBaseGameObject()
    {
        return ParentObject;
    }

    protected override List<string> GetLoadAssetList()
    {
        return LoadAssetList;
    }

    protected override void SetBackButton()
    {
        // Without a top bar no back button is wired; otherwise back leads from this UI's root
        // object to MyPage.
        if(_topBar != null) _topBar.SetBackButtonEvent(GetUIBaseGameObject(), UIManager.ViewScene.MyPage, null);
    }

    protected override Wizard.Scripts.Network.Data.TableData.Arena.TwoPick.CandidateClass GetClassInfo()
    {
        return Data.TwoPickInfo.classInfo;
    }

    protected override void ConnectTask(GameObject sendObj, string msg, int classId)
    {
        TaskManager.GetInstance().StartArenaClassCharaChooseData(sendObj, msg, classId);
    }

    protected override string GetChaosDeckDesc(int chaosId)
    {
        return ChaosUtil.GetDeckDesc(chaosId);
    }
}
