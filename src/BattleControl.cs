/*
 * Drives the start and the teardown of a battle scene. Init stores the battle manager and starts a
 * coroutine. That coroutine reads the first-player order in network battles, waits for the
 * opponent-loading vfx to end, and then starts the opening. Ending runs in one of three ways.
 * BattleEnd with a target scene hooks the cleanup into the scene-change callbacks. BattleEndOCFast
 * runs the cleanup after the unload and does not change scene. The coroutine BattleEnd calls
 * BattleRelease at once. Every path clears battle logs and cached effects, stops all iTween
 * tweens, unloads unused assets and forces a GC.
 */
using System.Collections;
using Cute;
using UnityEngine;
using Wizard;
using Wizard.Battle;
using Wizard.Battle.UI;
using Wizard.Battle.View.Vfx;
using Wizard.CommonData.Common;
using Wizard.CommonData.Common.BaseData;
using Wizard.CommonData.Common.BaseData.Damages;
using Wizard.CommonData.Common.BaseData.Parameters;
using Wizard.CommonData.Common.ConstData;
using Wizard.CommonData.Common.DB.Entity;
using Wizard.CommonData.Common.JsonFormat;
using Wizard.CommonData.GameData;
using Wizard.CommonData.GameData.Ability;
using Wizard.CommonData.GameData.Balance;
using Wizard.CommonData.GameData.Battle;
using Wizard.CommonData.GameData.Card;
using Wizard.CommonData.GameData.Character;
using Wizard.CommonData.GameData.Common;
using Wizard.CommonData.GameData.Exception;
using Wizard.CommonData.GameData.Experience;
using Wizard.CommonData.GameData.Guild;
using Wizard.CommonData.GameData.Guild.Drive;
using Wizard.CommonData.GameData.Item;
using Wizard.CommonData.GameData.Message;
using Wizard.CommonData.GameData.Payment;
using Wizard.CommonData.GameData.Potion.Named;
using Wizard.CommonData.GameData.Range;
using Wizard.CommonData.GameData.Rule;
using Wizard.CommonData.GameData.Rule.Jewel;
using Wizard.CommonData.GameData.Rule.MasterType;
using Wizard.CommonData.GameData.Rule.Potion;
using Wizard.CommonData.GameData.Rule.Value;
using Wizard.CommonData.GameData.Scenario;
using Wizard.CommonData.GameData.Server;
using Wizard.CommonData.GameData.Server.Log.LogData.Popup;
using Wizard.CommonData.GameData.Skill;
using Wizard.CommonData.GameData.Spine.SD;
using Wizard.CommonData.GameData.System;
using Wizard.CommonData.GameData.TimeSchedule;
using Wizard.CommonData.GameData.Title;
using Wizard.CommonData.Holder.Table;
using Wizard.CommonData.Read;
using Wizard.CommonData.Setting.IO;
using Wizard.CommonData.Net;
using Wizard.CommonData.Net.Value;
using Wizard.ErrorDialog;
using Wizard.FriendRequest;
using Wizard.MVC.Controllers;
using Wizard.MVC.Translators;
using Wizard.StoryData.Actors.ActorDecorations;
using Wizard.StoryData.Actors.Components;
using Wizard.StoryData.Entities;
using Wizard.StoryData.Entities.Datas;
using Wizard.StoryData.Entities.Episodes;
using Wizard.StoryData.Entities.Watchers;
using Wizard.StoryDevelopment.Event.Controller;
using Wizard.StoryInterface;
using Wizard.StoryInterface.Components;
using Wizard.UICommon;
using Wizard.UIData;
using Wizard.UIData.Address;
using Wizard.UIData.Battle;
using Wizard.UIData.Card;
using Wizard.UIData.Card.Detail;
using Wizard.UIData.Card.Evolution;
using Wizard.UIData.Common;
using Wizard.UIData.FastCompetition;
using Wizard.UIData.Friend;
using Wizard.UIData.Guild;
using Wizard.UIData.Item;
using Wizard.UIData.ItemRecipe;
using Wizard.UIData.Level;
using Wizard.UIData.Level.Copyright;
using Wizard.UIData.Message;
using Wizard.UIData.MultiItem;
using Wizard.UIData.Native;
using Wizard.UIData.Operate;
using Wizard.UIData.Potion;
using Wizard.UIData.Quest;
using Wizard.UIData.Reward;
using Wizard.UIData.Shop;
using Wizard.UIData.Status;
using Wizard.UIData.UpgradeBoard;
using Wizard.UIData.Xuanya;

public class BattleControl : MonoBehaviour
{
    /// <summary>
    /// Battle manager captured in Init and used by the start coroutine; the end paths fetch
    /// BattleManagerBase.GetIns() again instead of reading this field.
    /// </summary>
    private BattleManagerBase m_BtlMgrIns;
    /// <summary>
    /// Passed to StartOpening. It is assigned only in network battles, from isFirstPlayer;
    /// otherwise it keeps its current value, which is 0 on a new instance.
    /// </summary>
    private int FirstAttack;

    public void Init()
    {
		m_BtlMgrIns = BattleManagerBase.GetIns ();
		GameMgr.GetIns ().GetInputMgr ().SetLayerMask (512);
        LocalLog.AccumulateLastTraceLog("StartBattleCoroutine ");
        // LoadOpponentObjects returns the vfx whose IsEnd flag gates the opening, so m_BtlMgrIns
        // must be assigned first.
        StartCoroutine (WaitLoadOpponentObjectToBattleStart (m_BtlMgrIns.LoadOpponentObjects ()));
	}

	/// <summary>
	/// Reads the first-player order before waiting, then checks vfx.IsEnd once per frame, so
	/// StartOpening runs only after the opponent objects finish loading.
	/// </summary>
	IEnumerator WaitLoadOpponentObjectToBattleStart(VfxBase vfx)
    {
        if (GameMgr.GetIns().IsNetworkBattle)
        {
            FirstAttack = ToolboxGame.RealTimeNetworkAgent.isFirstPlayer();
        }
        while (!vfx.IsEnd) {
            yield return null;
        }
        LocalLog.AccumulateLastTraceLog("DecideFirstUser End ");
        m_BtlMgrIns.StartOpening (FirstAttack);
	}


    #region BattleEnd

    /// <summary>
    /// Cleanup is deferred into the scene-change callbacks. OnBeforeChange disposes battle objects.
    /// OnChange tears down effects, enemy data, managers, the UI container and the danmaku UI, runs
    /// callback, then clears isCallingBattleEnd. paramCustomize runs after these defaults are set,
    /// so it can wrap or replace them; replacing OnChange leaves the flag set.
    /// </summary>
    public void BattleEnd(UIManager.ViewScene MoveTo, System.Action callback = null, System.Action<UIManager.ChangeViewSceneParam> paramCustomize = null, object sceneParam = null)
    {
        ToolboxGame.UIManager.gameObject.SetActive(true);
        // Stays true from here until OnChange finishes, covering the asset unload and the scene
        // change.
        GameMgr.GetIns().isCallingBattleEnd = true;
        var param = new UIManager.ChangeViewSceneParam();
        param.OnBeforeChange = () =>
        {
            BattleManagerBase.GetIns().DisposeBattleGameObj();
        };
        param.OnChange = () =>
        {
            GameMgr.GetIns().GetEffectMgr().DestroyBattleEffectContainer();
            GameMgr.GetIns().GetDataMgr().ResetEnemyData();
            GameMgr.GetIns().DestroyBattleManagements();
            GameMgr.GetIns().GetGameObjMgr().GetUIContainer().SetActive(false);
            OCFastCompetitionDanmakuUI.RemoveUI();
            if (callback != null)
                callback();
            GameMgr.GetIns().isCallingBattleEnd = false;
			UIManager.GetInstance().CloseInSceneLoadingBattle();
        };
        if (paramCustomize != null)
            paramCustomize(param);

        // The unload is awaited before ChangeViewScene is called, so both callbacks fire only
        // after unused assets have been released.
        StartCoroutine(UnloadAllResources(MoveTo, param, null, sceneParam));
    }

    /// <summary>
    /// Same teardown as BattleEnd but with no scene change. act runs inside UnloadAllResources
    /// after the unload and GC, and battle objects are disposed there. isCallingBattleEnd is not
    /// touched.
    /// </summary>
    public void BattleEndOCFast(System.Action callbackOnEnd = null)
    {
        ToolboxGame.UIManager.gameObject.SetActive(true);
        System.Action act = () =>
        {
            GameMgr.GetIns().GetEffectMgr().DestroyBattleEffectContainer();
            GameMgr.GetIns().GetDataMgr().ResetEnemyData();
            BattleManagerBase.GetIns().DisposeBattleGameObj();
            GameMgr.GetIns().DestroyBattleManagements();
            GameMgr.GetIns().GetGameObjMgr().GetUIContainer().SetActive(false);
            OCFastCompetitionDanmakuUI.RemoveUI();
            if (callbackOnEnd != null)
                callbackOnEnd();
        };
        StartCoroutine(UnloadAllResources(UIManager.ViewScene.None, null, act));
    }

    /// <summary>
    /// Shared tail of the two scene-based end paths. It clears logs, cached effects and tweens
    /// before yielding on UnloadUnusedAssets, then forces a GC, runs callback, and changes scene
    /// only when MoveTo is not None.
    /// </summary>
    IEnumerator UnloadAllResources(UIManager.ViewScene MoveTo = UIManager.ViewScene.None, UIManager.ChangeViewSceneParam param = null, System.Action callback = null, object sceneParam = null)
    {
        BattleLogManager.GetInstance().Clear();
        GameMgr.GetIns().GetEffectMgr().ClearLastCacheEffect();

        //cancel iTween to fix black curtain bug.
        StopAllTweens();

        yield return Resources.UnloadUnusedAssets();
        System.GC.Collect();
        if (callback != null)
            callback();

        if (MoveTo != UIManager.ViewScene.None)
            UIManager.GetInstance().ChangeViewScene(MoveTo, param, sceneParam);
    }

    /// <summary>
    /// Coroutine overload. It tears everything down at once through BattleRelease, then unloads
    /// assets and collects garbage before running callback; it changes no scene.
    /// </summary>
    public IEnumerator BattleEnd(System.Action callback = null)
    {
        BattleRelease();
        yield return Resources.UnloadUnusedAssets();
        System.GC.Collect();
        if (callback != null)
            callback();
    }

    /// <summary>
    /// Synchronous teardown covering the steps of the other paths. Unlike them, it checks
    /// BattleManagerBase.GetIns() for null, so it can run when no battle manager exists.
    /// </summary>
    public void BattleRelease()
    {
        ToolboxGame.UIManager.gameObject.SetActive(true);
        GameMgr.GetIns().GetEffectMgr().DestroyBattleEffectContainer();
        GameMgr.GetIns().GetDataMgr().ResetEnemyData();
        var battleMgr = BattleManagerBase.GetIns();
        if (battleMgr != null)
        {
            battleMgr.DisposeBattleGameObj();
        }
        GameMgr.GetIns().DestroyBattleManagements();
        GameMgr.GetIns().GetGameObjMgr().GetUIContainer().SetActive(false);
        BattleLogManager.GetInstance().Clear();
        GameMgr.GetIns().GetEffectMgr().ClearLastCacheEffect();

        //cancel iTween to fix black curtain bug.
        StopAllTweens();

        OCFastCompetitionDanmakuUI.RemoveUI();
    }
#endregion  BattleEnd

    // Stop All iTween Object.
    void StopAllTweens()
    {
        // A set, so a GameObject running several tweens is stopped only once.
        System.Collections.Generic.HashSet<GameObject> targetGameObjCollect = new System.Collections.Generic.HashSet<GameObject>();
        for (int i = 0; i < iTween.tweens.Count; i++)
        {
            if (iTween.tweens[i] != null)
            {
                GameObject targetGameObj = (GameObject)iTween.tweens[i]["target"];
                // Entries whose target is gone are skipped here; the Clear below still drops them.
                if (targetGameObj != null)
                {
                    targetGameObjCollect.Add(targetGameObj);
                }
            }
        }
        // Stopping starts only after the scan has finished, so the index loop never runs while
        // tweens are being stopped.
        foreach (GameObject targetGameObj in targetGameObjCollect)
        {
            if (targetGameObj != null)
            {
                iTween.Stop(targetGameObj);
            }
        }
        // Empties the list, including entries that were not stopped above, so no stale tween entry
        // remains.
        iTween.tweens.Clear();
    }

}
