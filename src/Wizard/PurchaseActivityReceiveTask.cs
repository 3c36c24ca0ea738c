/*
 * Claims one tier of a purchase activity and, on a result of 1, applies the granted rewards to
 * cached player data. SetParameter sends an activity id and an accumulate count, and Url joins the
 * server base address with this API's registered path. Parse shows an OK dialog, routes each
 * returned reward by type: skins, sleeves and emblems get their own handling, and other goods have
 * their counts increased. It then replaces the cached crystal, red ether and rupy totals and
 * refreshes my-page along with any open gacha or two-pick screen.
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
    public class PurchaseActivityReceiveTask : NetworkTask
    {
        public class PurchaseActivityReceiveTaskParam : BaseParam
        {
            public int activity_id;
            public int accumulate_count;
        }

        private CuteNetworkDefine.ApiType apiType = CuteNetworkDefine.ApiType.PurchaseActivityReceive;

        public override string Url
        {
            get
            {
                return string.Format("{0}{1}", CustomPreference.GetApplicationServerURL(), CuteNetworkDefine.ApiUrlList[this.apiType]);
            }
        }

        /// <summary>
        /// The constructor sets nothing, so this task registers no result codes for the base check
        /// to skip.
        /// </summary>
        public PurchaseActivityReceiveTask()
        {
        }

        public void SetParameter(int activity_id, int accumulate_count)
        {
            PurchaseActivityReceiveTaskParam param = new PurchaseActivityReceiveTaskParam();
            param.activity_id = activity_id;
            param.accumulate_count = accumulate_count;
            // Each call replaces Params, so the request carries only the most recent pair of
            // values.
            Params = param;
        }
        
        protected override int Parse()
        {
            int ret = base.Parse();

            // A result other than 1 returns at once, leaving both the dialog and the cached data
            // unchanged.
            if (ret != 1)
            {
                return ret;
            }
            
            string message = Data.SystemText.Get("Nt_Shop_066");
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetSize(DialogBase.Size.S);
            dialog.SetTitleLabel(Data.SystemText.Get("Mail_0021"));
            dialog.SetText(message, false);
            dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
            dialog.SetPanelDepth(6666);
            // The dialog's single OK button only plays the decide sound.
            dialog.onPushButton1 = delegate
            {
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            };

            // Every entry describes one granted reward; with none, only the currency totals below
            // change.
            JsonData receive_datas = ResponseData["data"]["total_receive_count_list"];
            for (int i = 0; i < receive_datas.Count; i++)
            {
                ReceivedReward reward = new ReceivedReward(receive_datas[i]);
                UserGoods.Type type = (UserGoods.Type)reward.reward_type;

                // Each special type ends with `continue`, which keeps it out of the count update
                // that follows the branches.
                if (type == UserGoods.Type.Skin)
                {
                    int skinId = (int)reward.rewardUserGoodsId;
                    var skin = GameMgr.GetIns().GetDataMgr().GetCharaPrmBySkinId(skinId);
                    // A skin id with no matching character is skipped without any change.
                    if(skin != null)
                    {
                        skin.Acquired();
                        // If the character's all flag is false, a LeaderSkinUpdateTask is sent for
                        // its class and this skin; whatever the result code, the profile skin
                        // refreshes only if ProfileUI exists.
                        if(!skin.all)
                        {
                            LeaderSkinUpdateTask task = new LeaderSkinUpdateTask();
                            task.SetParameter(skin.class_id, skinId);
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
                else if(type == UserGoods.Type.Sleeve)
                {
                    // A sleeve reward fetches the whole sleeve list again instead of editing it
                    // locally.
                    Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(new SleeveListTask()));
                    continue;
                }
                else if (type == UserGoods.Type.Emblem)
                {
                    // The emblem is marked acquired in the master data, and the profile screen,
                    // when open, is told which emblem id changed.
                    Data.Master.EmblemMgr.Acquired(reward.rewardUserGoodsId);
                    if (ProfileUI.Instance != null)
                    {
                        ProfileUI.Instance.UpdateEmblem(reward.rewardUserGoodsId);
                    }
                    continue;
                }
                // Other goods are stored as the current count plus the reward: 4 held and 6
                // received gives 10.
                int have = PlayerStaticData.GetItemNum((int)reward.rewardUserGoodsId);
                PlayerStaticData.UpdateHaveUserGoodsNum(type, reward.rewardUserGoodsId, reward.reward_count + have);
            }

            // Server totals overwrite the cached currency values rather than being added to them.
            JsonData user_crystal_count = ResponseData["data"]["user_crystal_count"];
            Data.Load.data._userCrystalCount.total_crystal = user_crystal_count["total_crystal"].ToInt();
            Data.Load.data._userCrystalCount.red_ether = user_crystal_count["red_ether"].ToInt();
            Data.Load.data._userCrystalCount.rupy = user_crystal_count["rupy"].ToInt();
            MyPageMenu.Instance.RefreshMyPageInfo();
            MyPageMenu.Instance.UpdateCrystalCount();
            MyPageMenu.Instance.UpdateRupyCount();

            // The gacha and two-pick screens are refreshed only when their instances are present.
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

        private void Log(string msg)
        {
        }
    }
}
