/*
 * Client-side request tasks for the load-screen text, purchase receipt confirmation, product list
 * lookup, phone binding, new-user reporting and tutorial tracking. Most classes follow one
 * pattern: `SetParameter` builds a nested `BaseParam` subclass and stores it in `Params`, and
 * `Url` joins the application server URL with the path that `ApiUrlList` holds for the class's
 * `apiType`. Their `Parse` override calls `base.Parse` first and copies response fields into
 * shared client state such as `Data`, `PlayerStaticData`, `UnisdkMgr` or `NtPhoneBindingData`;
 * most return early unless the result is `RESULT_CODE_SUCCESS`. `SDKPaymentTask` differs: it
 * installs `CallbackOnUnityWebRequestDone` and reads the raw web response itself.
 * `NtGetLoadTextTask` derives from `BaseTask` and names its endpoint through `type` instead of a
 * `Url` override.
 */
using System;
using BrivoRix.Unity3d;
using LitJson;
using Cute;
using MiniJSON;
using System.Security.Cryptography;
using Wizard.Scripts.Network.Data.TaskData;
using Wizard.Scripts.Network.Data.SktTaskData;
using Wizard.Scripts.CuteExtra;
using WizardLeader;
using Wizard.UI.Profile;

namespace Wizard
{
    /// <summary>
    /// ロード中テロップタスク
    /// </summary>
    public class NtGetLoadTextTask : BaseTask
    {
        public NtGetLoadTextTask() : base()
        {
            // The endpoint is chosen by this `ApiType.Type` value; this class has no `Url`
            // override.
            type = ApiType.Type.NtGetLoadText;
        }

        /// <summary>
        /// パラメータを設定しておく
        /// </summary>
        public void SetParameter()
        {
            // The parameter type declares no fields, so this only installs an empty parameter
            // object as `Params`.
            NtGetLoadTextTaskParam param = new NtGetLoadTextTaskParam();
            this.Params = param;
        }

        /// <summary>
        /// APIから帰ってきた場合のパース処理
        /// </summary>
        /// <returns></returns>
        protected override int Parse()
        {
            int result_code = base.Parse();
            if (result_code != RESULT_CODE_SUCCESS)
            {
                return result_code;
            }
            
            // Runs on every successful response, even when `data` is empty, and always before the
            // load text is replaced.
            Data.NtShareEventInfo.Initialize();
            
            JsonData data = ResponseData["data"];
            // A null or empty `data` node leaves the current load text as it is. Otherwise the
            // whole node is serialised back to a JSON string for `loadLoadTextNt`.
            if(data != null && data.Count > 0)
            {
                Data.SystemText.loadLoadTextNt(data.ToJson());
            }
            
            return result_code;
        }

        /// <summary>
        /// ロード中テロップ取得タスクのパラメータ
        /// </summary>
        public class NtGetLoadTextTaskParam : BaseParam
        {
            public NtGetLoadTextTaskParam() : base() { }
        }
    }


    /// <summary>
    /// SDK確認タスク
    /// </summary>
    public class SDKConfirmReceiptTask : NetworkTask
    {
        /// <summary>
        /// Key into `CuteNetworkDefine.ApiUrlList` that `Url` uses to find this request's path.
        /// </summary>
        const CuteNetworkDefine.ApiType apiType = CuteNetworkDefine.ApiType.SDKConfirmReceipt;

        public SDKConfirmReceiptTask() : base()
        {
        }

        /// <summary>
        /// パラメータを設定しておく
        /// </summary>
        public void SetParameter(string[] parmArray)
        {
            SDKConfirmReceiptTaskParam param = new SDKConfirmReceiptTaskParam();
            // Reads the array by position: aid, goodsid, consumesn, paychannel, sn. Fewer than
            // five elements throws `IndexOutOfRangeException`, and extra elements are ignored.
            param.aid = parmArray[0];
            param.goodsid = parmArray[1];
            param.consumesn = parmArray[2];
            param.paychannel = parmArray[3];
            param.sn = parmArray[4];
            this.Params = param;
        }

        public void SetParameter(string aid, string goodsid, string consumesn, string paychannel, string sn)
        {
            // Packs the five values in the same positional order the array overload expects.
            SetParameter(new string[] { aid, goodsid, consumesn, paychannel, sn });
        }

        /// <summary>
        /// 获取url
        /// </summary>
        public override string Url
        {
            get
            {
                // Plain concatenation with no separator, so any slash between the server URL and
                // the path must come from one of the two strings.
                return string.Format("{0}{1}", Cute.CustomPreference.GetApplicationServerURL(), CuteNetworkDefine.ApiUrlList[apiType]);
            }
        }

        /// <summary>
        /// 解析结果
        /// </summary>
        /// <returns></returns>
        protected override int Parse()
        {
            int result_code = base.Parse();
            if (result_code != NetworkTask.RESULT_CODE_SUCCESS)
            {
                return result_code;
            }

            JsonData data = ResponseData["data"];
            // `purchase_res` goes through `ToString` and `int.Parse`, so a numeric string or a
            // number both work. Any value other than 1 takes the failure branch, and a non-numeric
            // value throws.
            if (int.Parse(data["purchase_res"].ToString()) == 1)
            {
                // `after_crystal` is stored as the charged count and the total is the sum of both.
                // For example, 100 and 30 give total 130, charge 100 and free 30.
                int crystalAfter = (int)data["after_crystal"];
                int FreecrystalAfter = (int)data["after_free_crystal"];
                Data.Load.data._userCrystalCount.total_crystal = crystalAfter + FreecrystalAfter;
                Data.Load.data._userCrystalCount.free_crystal = FreecrystalAfter;
                Data.Load.data._userCrystalCount.charge_crystal = crystalAfter;
                Data.Load.data._userCrystalCount.red_ether = (int)data["after_red_ether"];
                Data.Load.data._userCrystalCount.rupy = (int)data["after_gold"];
                // The cached counts above must be written before these refreshes so the menu shows
                // the new values.
                MyPageMenu.Instance.UpdateCrystalCount();
                MyPageMenu.Instance.UpdateRupyCount();

                // The gacha screen refreshes here for the currency change. It refreshes again
                // after the reward loop, which may change item counts.
                if (GachaUI.GetInstance() != null)
                {
                    GachaUI.GetInstance().UpdateUserItemCount();
                }
                
                // Each entry becomes a `ReceivedReward` and is dispatched on its `reward_type`
                // cast to `UserGoods.Type`: skin, sleeve, emblem, or any other type.
                JsonData total_receive_count_list = data["total_receive_count_list"];
                for (int i = 0; i < total_receive_count_list.Count; i++)
                {
                    ReceivedReward receivedReward = new ReceivedReward(total_receive_count_list[i]);

                    UserGoods.Type type = (UserGoods.Type)receivedReward.reward_type;
                    if (type == UserGoods.Type.Skin)
                    {
                        // The goods id doubles as the skin id for the character lookup. An unknown
                        // skin returns null and nothing further happens for that entry.
                        int skin_id = (int)receivedReward.rewardUserGoodsId;

                        ClassCharacterMasterData characterData = GameMgr.GetIns().GetDataMgr().GetCharaPrmBySkinId(skin_id);
                        if (characterData != null)
                        {
                            // The skin is marked acquired locally first. The leader-skin request
                            // then runs as a coroutine, so `Parse` continues and returns before it
                            // finishes, and the profile refresh happens later in its callback.
                            characterData.Acquired();
                            if (!characterData.all)
                            {
                                //获得皮肤后，如果使用的是默认着装，刷新数据
                                LeaderSkinUpdateTask leaderSkin = new LeaderSkinUpdateTask();
                                leaderSkin.SetParameter(characterData.class_id, skin_id);
                                Cute.Toolbox.NetworkManager.StartCoroutine(
                                    Cute.Toolbox.NetworkManager.Connect(leaderSkin, a =>
                                    {
                                        if(ProfileUI.Instance != null)
                                        {
                                            ProfileUI.Instance.UpdateSkin();
                                        }
                                    })
                                );
                            }
                        }
                    }
                    else if(type == UserGoods.Type.Sleeve)
                    {
                        // Sleeve rewards are not added locally. A fresh `SleeveListTask` is
                        // started with no completion callback, and the list updates whenever that
                        // request finishes.
                        Cute.Toolbox.NetworkManager.StartCoroutine(
                        Cute.Toolbox.NetworkManager.Connect(new SleeveListTask()));
                    }
                    else if (type == UserGoods.Type.Emblem)
                    {
                        // Emblems are recorded in `EmblemMgr`, and an open profile screen is told
                        // which emblem id to show.
                        Data.Master.EmblemMgr.Acquired(receivedReward.rewardUserGoodsId);
                        if (ProfileUI.Instance != null)
                        {
                            ProfileUI.Instance.UpdateEmblem(receivedReward.rewardUserGoodsId);
                        }
                    }
                    else
                    {
                        //自分で持っているカード・装備品・アイテム以外はここで処理する。
                        int currentItemNum = PlayerStaticData.GetItemNum((int)receivedReward.rewardUserGoodsId);
                        // The new count is current plus reward, e.g. holding 3 and receiving 2
                        // writes 5. That same value is written to both the item-number table and
                        // the user-goods table.
                        PlayerStaticData.UpdateItemNum((int)receivedReward.rewardUserGoodsId, receivedReward.reward_count + currentItemNum);
                        PlayerStaticData.UpdateHaveUserGoodsNum(type, receivedReward.rewardUserGoodsId, receivedReward.reward_count + currentItemNum);
                    }
                }
                // The order is reported as checked only after every reward entry has been applied.
                UnisdkMgr.GetInstance().OrderCheckedSuccessed();
                if(TwoPickHeadLine.GetInstance() != null)
                {
                    TwoPickHeadLine.GetInstance().UpdateUI();
                }
                if (GachaUI.GetInstance() != null)
                {
                    GachaUI.GetInstance().UpdateUserItemCount();
                }
            }
            else
            {
                // On a non-1 `purchase_res` no cached counts or rewards change; only the failure
                // is reported.
                UnisdkMgr.GetInstance().OrderCheckedFailed();
            }

            return result_code;
        }

        private void Log(string msg)
        {
        }

        public class SDKConfirmReceiptTaskParam : BaseParam
        {
            public string aid = "";
            public string goodsid = "";
            public string consumesn = "";
            public string paychannel = "";
            public string sn = "";
        }

    }

    /// <summary>
    /// 商品列表查询接口
    /// </summary>
    public class SDKPaymentTask : NetworkTask
    {

        public SDKPaymentTask() : base()
        {
            // Routes the raw web response to `ParseProductList`, which reports the outcome through
            // `CallbackOnSuccess` or `CallbackOnFailure` itself.
            CallbackOnUnityWebRequestDone = ParseProductList;
        }

        /// <summary>
        /// 获取url
        /// </summary>
        public override string Url
        {
            get
            {
                // Uses a fixed constant rather than the application server URL that the other
                // tasks build.
                return ConstProp.UNISDK_QUERY_PRODUCT_URL;
            }
        }

        public void ParseProductList(UnityEngine.Networking.UnityWebRequest www)
        {
            // The body is parsed directly; malformed JSON or a missing or non-integer `code`
            // throws here, since nothing is caught.
            JsonData jd = JsonMapper.ToObject(www.downloadHandler.text);
            int code = (int)jd["code"];
            if (code == 200)
            {
                JsonData productList = jd["product_list"];
                for (int i = 0; i < productList.Count; i++)
                {
                    // Every product is registered one by one, and then the whole list is kept as
                    // `ProductData`.
                    UnisdkMgr.GetInstance().RegisterPaymentInfo(productList[i]);
                }
                UnisdkMgr.GetInstance().ProductData = productList;

                CallbackOnSuccess.Call(ResultCode.Success);
            }
            else
            {
                // A non-200 code clears `ProductData`, so a previously loaded list is not kept
                // after a failed query.
                UnisdkMgr.GetInstance().ProductData = null;
                CallbackOnFailure.Call(ResultCode.Error);
                Log("queryproduct fail code:" + code);
            }
        }

        private void Log(string msg)
        {
        }

        public class SDKPaymentTaskParam : BaseParam
        {
        }
    }

    /// <summary>
    /// 批量号码查询接口
    /// </summary>
    public class NtPhoneQueryBindingTask : NetworkTask
    {

        const CuteNetworkDefine.ApiType apiType = CuteNetworkDefine.ApiType.PhoneBindingQuery;

        public NtPhoneQueryBindingTask() : base()
        {
        }

        /// <summary>
        /// パラメータを設定しておく
        /// </summary>
        public void SetParameter(string[] parmArray)
        {
            // The parameter type has no fields, so this request sends no values taken from the
            // array.
            NtPhoneQueryBindingParam param = new NtPhoneQueryBindingParam();

            this.Params = param;
        }

        /// <summary>
        /// 获取url
        /// </summary>
        public override string Url
        {
            get
            {
                return string.Format("{0}{1}", Cute.CustomPreference.GetApplicationServerURL(), CuteNetworkDefine.ApiUrlList[apiType]);
            }
        }

        /// <summary>
        /// 解析结果
        /// </summary>
        /// <returns></returns>
        protected override int Parse()
        {
            Log("SDKSignUpTask" + ResponseData["data_headers"].ToJson() + ResponseData["data"].ToJson());

            int result_code = base.Parse();
            if (result_code != NetworkTask.RESULT_CODE_SUCCESS)
            {
                return result_code;
            }

            // `mobile_num` is optional. It is stored as a string only when the key exists, so an
            // absent key leaves the previously stored number unchanged.
            if(ResponseData["data"].Keys.Contains("mobile_num"))
            {
                Zenvalor.NtPhoneBindingData.GetInstance().SetBindingPhoneNum(ResponseData["data"]["mobile_num"].ToString());
            }

            return result_code;
        }

        private void Log(string msg)
        {
        }

        public class NtPhoneQueryBindingParam : BaseParam
        {
        }
    }

    /// <summary>
    /// 批量码解除绑定接口
    /// </summary>
    public class NtPhoneUnBindingTask : NetworkTask
    {

        const CuteNetworkDefine.ApiType apiType = CuteNetworkDefine.ApiType.PhoneUnbinding;

        public NtPhoneUnBindingTask() : base()
        {
        }

        /// <summary>
        /// パラメータを設定しておく
        /// </summary>
        public void SetParameter(string[] parmArray)
        {
            NtPhoneUnBindingParam param = new NtPhoneUnBindingParam();
            param.mobile_num = parmArray[0];
            this.Params = param;
        }

        /// <summary>
        /// 获取url
        /// </summary>
        public override string Url
        {
            get
            {
                return string.Format("{0}{1}", Cute.CustomPreference.GetApplicationServerURL(), CuteNetworkDefine.ApiUrlList[apiType]);
            }
        }

        /// <summary>
        /// 解析结果
        /// </summary>
        /// <returns></returns>
        protected override int Parse()
        {
            Log("SDKSignUpTask" + ResponseData["data_headers"].ToJson() + ResponseData["data"].ToJson());

            // No response fields are read; the caller only receives the base result code.
            int result_code = base.Parse();
            return result_code;
        }

        private void Log(string msg)
        {
        }

        public class NtPhoneUnBindingParam : BaseParam
        {
            public string mobile_num = "";
        }
    }

    /// <summary>
    /// 批量码绑定校验接口
    /// </summary>
    public class NtPhoneValidBindingTask : NetworkTask
    {
        /// <summary>
        /// Key of the optional possession-count list in the response `data`.
        /// </summary>
        const string MONEY_COUNT = "reward_list";

        const CuteNetworkDefine.ApiType apiType = CuteNetworkDefine.ApiType.PhoneBinding;

        public AchievedInfo AchievedInfo { get; private set; }
        public UserCrystalCount user_crystal_count = new UserCrystalCount();

        public NtPhoneValidBindingTask() : base()
        {
            // Registers four result codes with `AddSkipCuteCheckResultCode`;
            // `NtPhoneValidCodeTask` registers the same four.
            AddSkipCuteCheckResultCode(98401);
            AddSkipCuteCheckResultCode(98402);
            AddSkipCuteCheckResultCode(98403);
            AddSkipCuteCheckResultCode(98404);
        }

        /// <summary>
        /// パラメータを設定しておく
        /// </summary>
        public void SetParameter(string[] parmArray)
        {
            NtPhoneValidBindingParam param = new NtPhoneValidBindingParam();
            // Array position 0 is the mobile number and position 1 is the SMS code; a shorter
            // array throws.
            param.mobile_num = parmArray[0];
            param.sms_code = parmArray[1];
            this.Params = param;
        }

        /// <summary>
        /// 获取url
        /// </summary>
        public override string Url
        {
            get
            {
                return string.Format("{0}{1}", Cute.CustomPreference.GetApplicationServerURL(), CuteNetworkDefine.ApiUrlList[apiType]);
            }
        }

        /// <summary>
        /// 解析结果
        /// </summary>
        /// <returns></returns>
        protected override int Parse()
        {
            Log("SDKSignUpTask" + ResponseData["data_headers"].ToJson() + ResponseData["data"].ToJson());

            int result_code = base.Parse();

            // Runs before the success check, so the binding data receives the response, tagged
            // `BindingPhone`, for failing result codes as well.
            Zenvalor.NtPhoneBindingData.GetInstance().SetJsonData(ResponseData, Zenvalor.NtPhoneBindingData.BindingType.BindingPhone);

            if (result_code != NetworkTask.RESULT_CODE_SUCCESS)
            {
                return result_code;
            }

            JsonData data = ResponseData["data"];
            // Set only on success, so `AchievedInfo` stays null after a failed request.
            // `achieved_info` must be present when the call succeeds.
            AchievedInfo = new AchievedInfo(data["achieved_info"]);

            // 所持数リスト
            if (data.Keys.Contains(MONEY_COUNT))
            {
                // When present, the whole list is handed over in one call; when absent, possession
                // counts are left alone.
                PlayerStaticData.UpdateHaveUserGoodsNumByJsonData(data[MONEY_COUNT]);
            }

            return result_code;
        }

        private void Log(string msg)
        {
        }

        public class NtPhoneValidBindingParam : BaseParam
        {
            public string mobile_num = "";
            public string sms_code = "";
        }
    }

    /// <summary>
    /// 获取验证码接口
    /// </summary>
    public class NtPhoneValidCodeTask : NetworkTask
    {
        const CuteNetworkDefine.ApiType apiType = CuteNetworkDefine.ApiType.PhoneValidateCode;

        public NtPhoneValidCodeTask() : base()
        {
            AddSkipCuteCheckResultCode(98401);
            AddSkipCuteCheckResultCode(98402);
            AddSkipCuteCheckResultCode(98403);
            AddSkipCuteCheckResultCode(98404);
        }

        /// <summary>
        /// パラメータを設定しておく
        /// </summary>
        public void SetParameter(string[] parmArray)
        {
            NtPhoneValidCodeParam param = new NtPhoneValidCodeParam();
            param.mobile_num = parmArray[0];
            // Only the first array element is read.
            this.Params = param;
        }

        /// <summary>
        /// 获取url
        /// </summary>
        public override string Url
        {
            get
            {
                return string.Format("{0}{1}", Cute.CustomPreference.GetApplicationServerURL(), CuteNetworkDefine.ApiUrlList[apiType]);
            }
        }

        /// <summary>
        /// 解析结果
        /// </summary>
        /// <returns></returns>
        protected override int Parse()
        {
            Log("SDKSignUpTask" + ResponseData["data_headers"].ToJson() + ResponseData["data"].ToJson());
            int result_code = base.Parse();

            // The response is always passed on, tagged `ValidateCode`, whatever the result code,
            // and the base result is returned unchanged.
            Zenvalor.NtPhoneBindingData.GetInstance().SetJsonData(ResponseData, Zenvalor.NtPhoneBindingData.BindingType.ValidateCode);
            return result_code;
        }

        private void Log(string msg)
        {
        }

        public class NtPhoneValidCodeParam : BaseParam
        {
            public string mobile_num = "";
        }
    }

    /// <summary>
    /// 新用户页面统计接口
    /// 新用户版本：传入参数值：1；新用户版本前的老用户：传入参数值：2
    /// </summary>
    public class NtFreshmanTask : NetworkTask
    {
        const CuteNetworkDefine.ApiType apiType = CuteNetworkDefine.ApiType.NtFreshmanTask;

        public NtFreshmanTask() : base()
        {
        }

        /// <summary>
        /// パラメータを設定しておく
        /// </summary>
        public void SetParameter(int state)
        {
            NtFreshmanTaskParam param = new NtFreshmanTaskParam();
            // The value is sent as given with no range check.
            param.new_or_old = state;
            this.Params = param;
        }

        /// <summary>
        /// 获取url
        /// </summary>
        public override string Url
        {
            get
            {
                return string.Format("{0}{1}", Cute.CustomPreference.GetApplicationServerURL(), CuteNetworkDefine.ApiUrlList[apiType]);
            }
        }

        /// <summary>
        /// 解析结果
        /// </summary>
        /// <returns></returns>
        protected override int Parse()
        {
            Log("SDKSignUpTask" + ResponseData["data_headers"].ToJson() + ResponseData["data"].ToJson());
            int result_code = base.Parse();
            // Nothing from the response is cached; only the result code matters to callers.
            return result_code;
        }

        private void Log(string msg)
        {
        }

        public class NtFreshmanTaskParam : BaseParam
        {
            public int new_or_old;
        }
    }

    /// <summary>
    /// 新手教程埋点API
    /// </summary>
    public class NtTutorialTask : NetworkTask
    {
        const CuteNetworkDefine.ApiType apiType = CuteNetworkDefine.ApiType.NtTutorialTask;

        public NtTutorialTask() : base()
        {
        }

        /// <summary>
        /// パラメータを設定しておく
        /// </summary>
        public void SetParameter(string[] parmArray)
        {
            NtTutorialTaskParam param = new NtTutorialTaskParam();
            // Seven positional values are read. Positions 3, 4 and 5 (use time, step type, page
            // id) go through `int.Parse` and throw `FormatException` on non-numeric text, and
            // fewer than seven elements throws `IndexOutOfRangeException`.
            param.tutorial_id = parmArray[0];
            param.tutorial_name = parmArray[1];
            param.begin_time = parmArray[2];
            param.use_time = int.Parse(parmArray[3]);
            param.step_type = int.Parse(parmArray[4]);
            param.page_id = int.Parse(parmArray[5]);
            param.details = parmArray[6];
            this.Params = param;
        }

        /// <summary>
        /// 获取url
        /// </summary>
        public override string Url
        {
            get
            {
                return string.Format("{0}{1}", Cute.CustomPreference.GetApplicationServerURL(), CuteNetworkDefine.ApiUrlList[apiType]);
            }
        }

        /// <summary>
        /// 解析结果
        /// </summary>
        /// <returns></returns>
        protected override int Parse()
        {
            Log("SDKSignUpTask" + ResponseData["data_headers"].ToJson() + ResponseData["data"].ToJson());
            int result_code = base.Parse();
            return result_code;
        }

        private void Log(string msg)
        {
        }

        public class NtTutorialTaskParam : BaseParam
        {
            public string tutorial_id = "";
            public string tutorial_name = "";
            public string begin_time;
            public int use_time;
            public int step_type;
            public int page_id;
            public string details = "";
        }
    }
}
