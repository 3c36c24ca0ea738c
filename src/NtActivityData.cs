/*
 * Copies five integer values out of a LitJson object into public fields, each read by key in the
 * constructor; max_sakura_number comes from the key max_daily_sakura_got_num.
 */
using LitJson;

public class NtActivityData
{
    public int reward_type;
    public int reward_detail_id;
    public int before_today_sakura_number;
    public int reward_number;
    public int max_sakura_number;

    public NtActivityData(JsonData data)
    {

        reward_type = data["reward_type"].ToInt();
        reward_detail_id = data["reward_detail_id"].ToInt();
        before_today_sakura_number = data["before_today_sakura_number"].ToInt();
        reward_number = data["reward_number"].ToInt();
        max_sakura_number = data["max_daily_sakura_got_num"].ToInt();

    }
    
}
