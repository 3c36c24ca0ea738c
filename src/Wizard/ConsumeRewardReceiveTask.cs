/*
 * Sends a claim for one consume-activity reward tier and, on success, applies the granted rewards
 * to locally cached player data. SetParameter builds the request body from an activity id and an
 * accumulate count, and Url joins the application server base address with the path registered for
 * this API type. Parse runs on the response: it defers to base.Parse and acts only when that
 * returns 1. It then shows a small OK dialog, walks the returned reward list to update skins,
 * sleeves, emblems and item counts, overwrites the cached currency totals and refreshes whichever
 * screens are open.
 */
using Cute;
using static Cute.Toolbox;
using LitJson;
using Wizard.Scripts.Network.Data.TaskData.Arena;
using UnityEngine;
using Wizard.NEWSTAGE.UI;
using Wizard.Scripts.NEWSTAGE;
using Wizard.UI.Profile;

namespace Wizard
{
    public class ConsumeRewardReceiveTask : NetworkTask
    {
        private CuteNetworkDefine.ApiType apiType = CuteNetworkDefine.ApiType.ConsumeRewardReceive;

        public class ConsumeRewardReceiveTaskParam : BaseParam
        {
            public int activity_id;
            public int accumulate_count;
        }

        public ConsumeRewardReceiveTask()
        {
            // These three result codes are registered through AddSkipCuteCheckResultCode in the
            // constructor, so every instance carries them before it is connected; what skipping
            // does is decided by the base task.
            AddSkipCuteCheckResultCode(99600);
            AddSkipCuteCheckResultCode(99601);
            AddSkipCuteCheckResultCode(99602);
        }

        /// <summary>
        /// Params is replaced on each call, so only the last activity id and count passed in are
        /// sent.
        /// </summary>
        public void SetParameter(int activity_id, int accumulate_count)
        {
            ConsumeRewardReceiveTaskParam param = new ConsumeRewardReceiveTaskParam();
            param.activity_id = activity_id;
            param.accumulate_count = accumulate_count;
            Params = param;
        }

        public override string Url
        {
            get
            {
                return string.Format("{0}{1}", CustomPreference.GetApplicationServerURL(), CuteNetworkDefine.ApiUrlList[this.apiType]);
            }
        }

        protected override int Parse()
        {
            int ret = base.Parse();

            // Any result other than 1 is returned unchanged, so a failed response leaves the
            // dialog unshown and local data untouched.
            if (ret != 1)
            {
                return ret;
            }

            string message = Data.SystemText.Get("Nt_Shop_066");
            // The dialog is created before the rewards are applied; its OK button only plays the
            // decide sound.
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetSize(DialogBase.Size.S);
            dialog.SetTitleLabel(Data.SystemText.Get("Mail_0021"));
            dialog.SetText(message, false);
            dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
            dialog.SetPanelDepth(6666);
            dialog.onPushButton1 = delegate
            {
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            };

            // Each entry is one granted reward; an empty list skips the loop, but the currency
            // totals below are still overwritten.
            JsonData receive_datas = ResponseData["data"]["total_receive_count_list"];
            for (int i = 0; i < receive_datas.Count; i++)
            {
                ReceivedReward reward = new ReceivedReward(receive_datas[i]);
                UserGoods.Type type = (UserGoods.Type)reward.reward_type;

                // Skin, sleeve and emblem rewards are handled in their own branches and
                // `continue`, so they never reach the generic count update at the end of the loop.
                if (type == UserGoods.Type.Skin)
                {
                    int skinId = (int)reward.rewardUserGoodsId;
                    var chara = GameMgr.GetIns().GetDataMgr().GetCharaPrmBySkinId(skinId);
                    // An unknown skin id gives null here, and that reward is then passed over
                    // without any update.
                    if(chara != null)
                    {
                        chara.Acquired();
                        // When the character's all flag is false, a LeaderSkinUpdateTask is
                        // started for its class with the new skin; the callback ignores the result
                        // code and refreshes the profile skin only if that screen exists.
                        if(!chara.all)
                        {
                            LeaderSkinUpdateTask task = new LeaderSkinUpdateTask();
                            task.SetParameter(chara.class_id, skinId);
                             Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(task, (result_code) =>
                            {
                                if(ProfileUI.Instance != null)
                                {
                                    ProfileUI.Instance.UpdateSkin();
                                }
                            }));
                        }
                    }
                    continue;
                }
                else if (type == UserGoods.Type.Sleeve)
                {
                    // Sleeve rewards are not added locally; the whole sleeve list is fetched again
                    // in a separate coroutine.
                    Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(new SleeveListTask()));
                    continue;
                }
                else if (type == UserGoods.Type.Emblem)
                {
                    Data.Master.EmblemMgr.Acquired(reward.rewardUserGoodsId);
                    if (ProfileUI.Instance != null)
                    {
                        ProfileUI.Instance.UpdateEmblem(reward.rewardUserGoodsId);
                    }
                    continue;
                }
                // Other rewards add to the held amount, read by goods id alone: holding 3 and
                // receiving 2 stores 5.
                int have = PlayerStaticData.GetItemNum((int)reward.rewardUserGoodsId);
                PlayerStaticData.UpdateHaveUserGoodsNum(type, reward.rewardUserGoodsId, reward.reward_count + have);
            }

            // The server's currency totals replace the cached ones rather than being added to
            // them, and the my-page counters are refreshed from them.
            JsonData user_crystal_count = ResponseData["data"]["user_crystal_count"];
            Data.Load.data._userCrystalCount.total_crystal = user_crystal_count["total_crystal"].ToInt();
            Data.Load.data._userCrystalCount.red_ether = user_crystal_count["red_ether"].ToInt();
            Data.Load.data._userCrystalCount.rupy = user_crystal_count["rupy"].ToInt();
            MyPageMenu.Instance.RefreshMyPageInfo();
            MyPageMenu.Instance.UpdateCrystalCount();
            MyPageMenu.Instance.UpdateRupyCount();

            // The gacha and two-pick headers are refreshed only when their instances exist.
            if (GachaUI.GetInstance() != null)
            {
                GachaUI.GetInstance().UpdateUserItemCount();
            }
            if (TwoPickHeadLine.GetInstance() != null)
            {
                TwoPickHeadLine.GetInstance().UpdateUI();
            }
            return ret;
        }
    }
}
