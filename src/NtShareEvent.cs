/*
 * Data holders for a share event: NtShareEventInfo wraps the detail, NtShareEventInfoDetail
 * carries the campaign window, share counts and reward list, and each NtShareEventReward can build
 * a Reward for display.
 */
using Wizard.Scripts.Network.Data.TaskData.Arena;
using LitJson;
using System.Collections.Generic;

/// <summary>
/// 共有イベント情報
/// </summary>
public class NtShareEventInfo : HeaderData {

    /// <summary>
    /// 情報詳細
    /// </summary>
    public NtShareEventInfoDetail data;

    public void Initialize()
    {

    }

}

public class NtShareEventReward
{
    public int level_id;
    public int progress;
    public int reward_type;
    //受け取れるアイテムの数
    public int reward_number;
    //受け取り済みか
    public bool has_got;
    
    public long RewardUserGoodsId { get; set; }

    //表示用にRewardを作っています

    public Reward displayReward;
    /// <summary>
    /// Builds a small JSON object from the given reward, with every value quoted as text, and
    /// stores the resulting Reward on this instance; e.g. 3 items of type 5 with goods id 100 gives
    /// {"reward_number":"3","reward_type":"5","reward_detail_id":"100"}. The values come from the
    /// argument, not from this object.
    /// </summary>
    public void setDisplayReward(NtShareEventReward data) {
        Reward reward = new Reward(JsonMapper.ToObject(
            "{\"reward_number\":\"" + data.reward_number+
            "\",\"reward_type\":\"" + data.reward_type+
            "\",\"reward_detail_id\":\"" + data.RewardUserGoodsId+
        "\"}"));
        displayReward = reward;
    }
}

public class NtShareEventInfoDetail
{
    //	活動中のアクティビティID
    public int activity_id;
    //	キャンペーンの開始日時
    public string begin_time;
    //	キャンペーンの終了日時
    public string end_time;
    //	報酬対象の最低順位
    public int min_rank;
    //受け取れる報酬
    public List<NtShareEventReward> rewardList = new List<NtShareEventReward>();
    //	報酬を受け取るために必要な共有回数
    public int min_share_time;
    //	自分の共有回数
    public int my_share_time;
    //	全体の共有回数
    public long share_time;
}
