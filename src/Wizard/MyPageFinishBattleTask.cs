/*
 * Sends the my page finish-battle request and handles the server's report on any unfinished
 * battle. SetParameter sends the value stored under SELF_DISCONNECT_OPEN_STATUS_TO_REPLACE_LOG as
 * SDTRB and resets it to 0. Parse reads check_unfinished_battle, treating it as 0 when absent or
 * null, and applies treasure campaign info if present. For a nonzero value it refreshes class,
 * rank match and per-format rank data. If the my page data reports an unfinished battle, it also
 * opens an OK dialog whose text depends on that value, and for value 1 on is_win, then applies any
 * reward_list.
 */
namespace Wizard
{
    using LitJson;

    /// <summary>
    /// マイページ到達ミッション完了
    /// </summary>
    public class MyPageFinishBattleTask : BaseTask
    {
        public MyPageFinishBattleTask()
        {
            type = ApiType.Type.MypageFinishBattle;
        }

        public class MyPageFinishBattleParam : BaseParam
        {
            public int SDTRB;
        }

        public void SetParameter()
        {
            var param = new MyPageFinishBattleParam();
            // 値を設定した状態で送ったら0にする
            param.SDTRB = (int)PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.SELF_DISCONNECT_OPEN_STATUS_TO_REPLACE_LOG);
            PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.SELF_DISCONNECT_OPEN_STATUS_TO_REPLACE_LOG, 0);
            Params = param;
        }

        protected override int Parse()
        {
            var ret = base.Parse();
            if(ret != 1) { return ret; }

            // Zero means no unfinished-battle handling. It stays 0 when the key is missing or its
            // value is null, and then the whole rank and dialog block is skipped.
            int         checkUnfinishedBattle = 0;
            const string resultCheckUnfinishedBattle = "check_unfinished_battle";
            if (ResponseData["data"].Keys.Contains(resultCheckUnfinishedBattle) && ResponseData["data"][resultCheckUnfinishedBattle] != null)
            {
                checkUnfinishedBattle   = ResponseData["data"][resultCheckUnfinishedBattle].ToInt();
            }

            // 宝箱から始めるキャンペーンを戦っていたので宝箱キャンペーン情報を作る
            if (ResponseData["data"].Keys.Contains("treasure_info"))
            {
                JsonData treasureInfo = ResponseData["data"]["treasure_info"];
                if (treasureInfo != null)
                {
                    // Treasure info is parsed whatever the value of checkUnfinishedBattle.
                    Data.MyPage.data.CampaignBattleWin.Parse(treasureInfo);
                }

            }
           
            if(checkUnfinishedBattle != 0) {
                // クラス判定とランクマッチ更新
                GameMgr.GetIns().GetDataMgr().SetClassPrm(ResponseData["data"]["user_class_list"],ResponseData["data"]["user_rank_match_list"]);

                var loadData = Data.Load.data;
                // ランク数値を更新
                for (int i = 0; i < (int)Format.Max; ++i) {
                    var userRank = loadData._userRank[i];
                    // Formats are indexed from 0 but user_rank is keyed from 1, so format index 0
                    // reads key "1", index 1 reads "2", and so on.
                    var rank = ResponseData["data"]["user_rank"][(i + 1).ToString()];
                    userRank.Initialize(rank);
                }

                // 未終了のバトルがあれば表示
                if (Data.MyPage.data.IsExistUnfinishedBattle) {
                    DialogBase unfinishedDialog = UIManager.GetInstance().CreateDialogClose(false);
                    unfinishedDialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
                    unfinishedDialog.SetPanelDepth(15);
                    switch (checkUnfinishedBattle) {
                        case 1:
                            // If is_win is missing or cannot be read, the exception is caught and
                            // the fallback message below is shown. Only is_win values 0, 1 and 2
                            // set a title and text here.
                            try {
                                switch (ResponseData["data"]["is_win"].ToInt())
                                {
                                    case 0:
                                        unfinishedDialog.SetTitleLabel(Data.SystemText.Get("Battle_0410"));
                                        unfinishedDialog.SetText(Data.SystemText.Get("Battle_0478"), false);
                                        unfinishedDialog.SetSize(DialogBase.Size.M);
                                        break;
                                    case 1:
                                        unfinishedDialog.SetTitleLabel(Data.SystemText.Get("Battle_0410"));
                                        unfinishedDialog.SetText(Data.SystemText.Get("Battle_0479"), false);
                                        unfinishedDialog.SetSize(DialogBase.Size.M);
                                        break;
                                    case 2:
                                        unfinishedDialog.SetTitleLabel(Data.SystemText.Get("Battle_0410"));
                                        unfinishedDialog.SetText(Data.SystemText.Get("Battle_0480"), false);
                                        unfinishedDialog.SetSize(DialogBase.Size.M);
                                        break;
                                }
                            } catch {
                                unfinishedDialog.SetTitleLabel(Data.SystemText.Get("Battle_0410"));
                                unfinishedDialog.SetText(Data.SystemText.Get("Battle_0402"), false);
                                unfinishedDialog.SetSize(DialogBase.Size.M);
                            }
                            break;
                        // Cases 2 to 4 and the default set no size, so the dialog keeps the size
                        // it was created with.
                        case 2:
                            unfinishedDialog.SetTitleLabel(Data.SystemText.Get("Battle_0412"));
                            unfinishedDialog.SetText(Data.SystemText.Get("Battle_0401"), false);
                            break;
                        case 3:
                            unfinishedDialog.SetTitleLabel(Data.SystemText.Get("Battle_0410"));
                            unfinishedDialog.SetText(Data.SystemText.Get("Battle_0413"), false);
                            break;
                        case 4:
                            unfinishedDialog.SetTitleLabel(Data.SystemText.Get("Battle_0410"));
                            unfinishedDialog.SetText(Data.SystemText.Get("Battle_0474"), false);
                            break;
                        // The default shares case 2's title and text, so any other nonzero check
                        // value shows the same message as 2.
                        default:
                            unfinishedDialog.SetTitleLabel(Data.SystemText.Get("Battle_0412"));
                            unfinishedDialog.SetText(Data.SystemText.Get("Battle_0401"), false);
                            break;
                    }

                    // Goods counts are refreshed only inside the unfinished-battle dialog branch,
                    // and only when reward_list is present.
                    if (ResponseData["data"].Keys.Contains("reward_list")) 
                    {
                        PlayerStaticData.UpdateHaveUserGoodsNumByJsonData(ResponseData["data"]["reward_list"]);
                    }
                }
            }
            return ret;
        }
    }
}
