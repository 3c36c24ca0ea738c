/*
 * Shows the payment flow's modal dialogs and loading indicator, using localized SystemText
 * entries. Most outcome methods choose a title key and a message key and pass them to
 * createNewDialog, which builds an OK-only dialog at a fixed panel depth. Both timeout dialogs are
 * suppressed while a battle manager exists. PurchaseConfirm builds a two-button dialog whose
 * action depends on whether amount fits within sum. StartLoading and StopLoading pair the center
 * loading indicator with the payment time count.
 */
using System.Collections;
using UnityEngine;
using Wizard;
using Wizard.Battle;
using Wizard.CommonData.Battle.Balance.ConstData;
using Wizard.CommonData.Battle.ServerBattle.Item;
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
using Wizard.CommonData.GameData.Graph;
using Wizard.CommonData.GameData.Guild;
using Wizard.CommonData.GameData.Guild.Drive;
using Wizard.CommonData.GameData.Item;
using Wizard.CommonData.GameData.Message;
using Wizard.CommonData.GameData.Message.Upload;
using Wizard.CommonData.GameData.Payment;
using Wizard.CommonData.GameData.Potion.Named;
using Wizard.CommonData.GameData.Range;
using Wizard.CommonData.GameData.Resource;
using Wizard.CommonData.GameData.Rule;
using Wizard.CommonData.GameData.Rule.Charge;
using Wizard.CommonData.GameData.Rule.Entity;
using Wizard.CommonData.GameData.Rule.Jewel;
using Wizard.CommonData.GameData.Rule.MasterType;
using Wizard.CommonData.GameData.Rule.Potion;
using Wizard.CommonData.GameData.Rule.Value;
using Wizard.CommonData.GameData.SaveLoad;
using Wizard.CommonData.GameData.Scenario;
using Wizard.CommonData.GameData.Server;
using Wizard.CommonData.GameData.Server.Log;
using Wizard.CommonData.GameData.Server.Log.LogData;
using Wizard.CommonData.GameData.Server.Log.LogData.Popup;
using Wizard.CommonData.GameData.Server.Master.Table;
using Wizard.CommonData.GameData.Skill;
using Wizard.CommonData.GameData.Spine;
using Wizard.CommonData.GameData.Spine.SD;
using Wizard.CommonData.GameData.System;
using Wizard.CommonData.GameData.TimeSchedule;
using Wizard.CommonData.GameData.Title;
using Wizard.CommonData.Holder.Table;
using Wizard.CommonData.Main;
using Wizard.CommonData.Read;
using Wizard.CommonData.Setting.IO;
using Wizard.CommonData.Net;
using Wizard.CommonData.Net.Value;
using Wizard.CommonData.Quest;
using Wizard.DMMGamePlayerSDKPackage;
using Wizard.ErrorDialog;
using Wizard.FriendRequest;
using Wizard.MVC.Controllers;
using Wizard.MVC.Translators;
using Wizard.Req.CardSpecify;
using Wizard.Req.Char;
using Wizard.Req.Item;
using Wizard.Req.ItemRecipe;
using Wizard.Req.Level.Reward;
using Wizard.Req.Lottery;
using Wizard.Req.Message;
using Wizard.Req.Quest;
using Wizard.Res.Level;
using Wizard.StoryActor;
using Wizard.StoryData.Actors.ActorDecorations;
using Wizard.StoryData.Actors.Components;
using Wizard.StoryData.Entities;
using Wizard.StoryData.Entities.Actors;
using Wizard.StoryData.Entities.Compositions;
using Wizard.StoryData.Entities.Datas;
using Wizard.StoryData.Entities.Episodes;
using Wizard.StoryData.Entities.Watchers;
using Wizard.StoryDevelopment.Event.Controller;
using Wizard.StoryInterface;
using Wizard.StoryInterface.Components;
using Wizard.StoryUI;
using Wizard.UICommon;
using Wizard.UIData;
using Wizard.UIData.Address;
using Wizard.UIData.Badge;
using Wizard.UIData.Battle;
using Wizard.UIData.Card;
using Wizard.UIData.Card.Description;
using Wizard.UIData.Card.Detail;
using Wizard.UIData.Card.Evolution;
using Wizard.UIData.Character;
using Wizard.UIData.Common;
using Wizard.UIData.Develop;
using Wizard.UIData.Drag;
using Wizard.UIData.FastCompetition;
using Wizard.UIData.Friend;
using Wizard.UIData.Guild;
using Wizard.UIData.Item;
using Wizard.UIData.ItemRecipe;
using Wizard.UIData.Level;
using Wizard.UIData.Level.Copyright;
using Wizard.UIData.Menu;
using Wizard.UIData.Message;
using Wizard.UIData.MultiItem;
using Wizard.UIData.Native;
using Wizard.UIData.Operate;
using Wizard.UIData.Potion;
using Wizard.UIData.PrivateMessage;
using Wizard.UIData.Quest;
using Wizard.UIData.Quest.DailyMission;
using Wizard.UIData.Reward;
using Wizard.UIData.Sell;
using Wizard.UIData.Shop;
using Wizard.UIData.Shop.Purchase;
using Wizard.UIData.Social.Disaster;
using Wizard.UIData.Status;
using Wizard.UIData.UpgradeBoard;
using Wizard.UIData.Xuanya;

public class PaymentUI {
    /// <summary>
    /// Coroutine. It waits half a second, then yields a frame at a time until the network manager
    /// is not connecting, timed out or in error and no dialog is open. The notice is therefore
    /// shown only when no request is pending and no other dialog is up.
    /// </summary>
    public IEnumerator GooglePlayPointRewardFinished(string message) {
        yield return new WaitForSeconds(0.5f);
        while (Cute.Toolbox.NetworkManager.isConnect || Cute.Toolbox.NetworkManager.isTimeOut || Cute.Toolbox.NetworkManager.isError || UIManager.GetInstance().isOpenDialog()) {
            yield return 0;
        }
        createNewDialog(Wizard.Data.SystemText.Get("Common_0021"), message, DialogBase.Size.S);
        yield break;
    }

    /// <summary>
    /// A null or empty name falls back to the Common_0201 text before it is inserted into the
    /// Shop_0022 message. The dialog gets no title, because createNewDialog skips an empty one.
    /// </summary>
    public void PurchaseFinished(string name = "", int amount = 0, int sum = 0) {
        if (string.IsNullOrEmpty(name)) {
            name = Wizard.Data.SystemText.Get("Common_0201");
        }
        var message = Wizard.Data.SystemText.Get("Shop_0022", name);
        if (amount != 0) {
        }
        createNewDialog("", message, DialogBase.Size.S);
    }

    public void PurchaseFailed(string name = "", int amount = 0, int sum = 0) {
        var text = Wizard.Data.SystemText;
        var title = text.Get("Shop_0025");
        var message = text.Get("Shop_0084");
        createNewDialog(title, message, DialogBase.Size.S);
    }

    public void PurchaseCancelled(string name = "", int amount = 0, int sum = 0) {
        var text = Wizard.Data.SystemText;
        var title = text.Get("Shop_0025");
        var message = text.Get("Shop_0085");
        createNewDialog(title, message, DialogBase.Size.S);
    }

    /// <summary>
    /// Returns without a dialog while BattleManagerBase.GetIns() is non-null. A null or empty title
    /// or message falls back to Shop_0025 or Shop_0086, and size defaults to M rather than S.
    /// </summary>
    public void PurchaseTimeOut(string message = "", string title = "", DialogBase.Size size = DialogBase.Size.M) {
        if (BattleManagerBase.GetIns() != null) {
            return;
        }
        var text = Wizard.Data.SystemText;
        if (string.IsNullOrEmpty(title)) {
            title = text.Get("Shop_0025");
        }
        if (string.IsNullOrEmpty(message)) {
            message = text.Get("Shop_0086");
        }
        createNewDialog(title, message, size);
    }

    /// <summary>
    /// Same battle check as PurchaseTimeOut. Otherwise it shows the fixed Shop_0094 title and
    /// Shop_0093 message in an M dialog.
    /// </summary>
    public void ProductListInitTimeOut() {
        if (BattleManagerBase.GetIns() != null) {
            return;
        }
        var text = Wizard.Data.SystemText;
        var title = text.Get("Shop_0094");
        var message = text.Get("Shop_0093");
        createNewDialog(title, message, DialogBase.Size.M);
    }

    /// <summary>
    /// The payment time count starts only when useTimeCount is true, with forProductListInit passed
    /// through. The loading indicator is created in either case.
    /// </summary>
    public void StartLoading(bool useTimeCount = false, bool forProductListInit = false) {
        if (useTimeCount) {
            PaymentImpl.GetInstance().StartTimeCount(forProductListInit);
        }
        UIManager.GetInstance().createInSceneCenterLoading(false, false, true);
    }

    /// <summary>
    /// Stops the time count every time, even if StartLoading did not start one, and then closes the
    /// loading indicator.
    /// </summary>
    public void StopLoading() {
        PaymentImpl.GetInstance().StopTimeCount();
        UIManager.GetInstance().closeInSceneCenterLoading();
    }

    /// <summary>
    /// Builds an OK-button dialog. The title is set only when it is not the empty string. Every
    /// dialog built here uses the same panel depth as PurchaseConfirm.
    /// </summary>
    static void createNewDialog(string title, string message, DialogBase.Size size = DialogBase.Size.S) {
        var dialog = UIManager.GetInstance().CreateDialogClose(false);
        dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
        if(title != "") {
            dialog.SetTitleLabel(title);
        }
        dialog.SetText(message);
        dialog.SetSize(size);
        dialog.SetPanelDepth(3000);
    }

    public string GetText(string text_id) {
        return Wizard.Data.SystemText.Get(text_id);
    }

    /// <summary>
    /// When amount is at or below sum, the dialog shows the Shop_0110 confirmation and its delegate
    /// calls purchaceFinish with productId. Otherwise it shows Shop_0111 and its delegate opens a
    /// web page. Example: amount 500 with sum 300 takes the second branch. Both messages insert
    /// name and sum.
    /// </summary>
    public void PurchaseConfirm(string productId, string name = "", int amount = 0, int sum = 0) {
        if (string.IsNullOrEmpty(name)) {
            name = Wizard.Data.SystemText.Get("Common_0201");
        }
        var dialog = UIManager.GetInstance().CreateDialogClose(false);
        string message = "";

        if (amount <= sum) {
            message = Wizard.Data.SystemText.Get("Shop_0110", name, sum.ToString());
            dialog.SetButtonDelegate(new EventDelegate(() => { PaymentPC.GetInstance().purchaceFinish(productId); }), null, null, null);
        }
        else {
            message = Wizard.Data.SystemText.Get("Shop_0111", name, sum.ToString());
            dialog.SetButtonDelegate(new EventDelegate(() => { Application.OpenURL("https://point.dmm.com/choice/pay"); }), null, null, null);
        }

        dialog.SetText(message);
        dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
        dialog.SetTitleLabel(Wizard.Data.SystemText.Get("Shop_0003"));
        dialog.SetSize(DialogBase.Size.M);
        dialog.SetPanelDepth(3000);
    }

    /// <summary>
    /// Builds a dialog only for ResultCode.TimeOut: a TIMEOUT_NORETRY error dialog with the
    /// ErrorHeader_0012 and Error_0006 texts.
    /// </summary>
    public void PurchaseFailedPC(Cute.NetworkTask.ResultCode resultCode) {
        if (resultCode == Cute.NetworkTask.ResultCode.TimeOut) {
            DialogBase dialog = Wizard.ErrorDialog.Dialog.Create("TIMEOUT_NORETRY");
            var text = Wizard.Data.SystemText;
            dialog.SetTitleLabel(text.Get("ErrorHeader_0012"));
            dialog.SetText(text.Get("Error_0006"));
        }
    }
}
