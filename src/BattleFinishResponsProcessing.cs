/*
 * Copies a finish answer's "data" object onto an existing finish detail, field by field. Each read
 * keeps the detail's current value when its key is absent or null, so a partial answer changes
 * only the fields it names. The raw answer is always stored, and IsProcessed is set on every path
 * past a null detail, even when "data" is missing, so the flag marks the answer as handled rather
 * than as read. The rank fields are written only when the detail is a RankMatchFinishDetail.
 */
using System.Collections.Generic;
using LitJson;

/// <summary>
/// Reads a network battle's finish answer ("data") into its finish detail: the result, the
/// leader's experience, the rewards, what was achieved, and for a rank battle the points and the
/// rank after it.
/// </summary>
public class BattleFinishResponsProcessing
{
    public void Processing(JsonData responseData, MatchFinishBase detail)
    {
        if (detail == null)
        {
            return;
        }
        detail._responseData = responseData;
        // "data" counts only when the answer is an object that holds that key.
        JsonData data = responseData != null && responseData.IsObject && responseData.Keys.Contains("data") ? responseData["data"] : null;
        if (data == null || !data.IsObject)
        {
            detail.IsProcessed = true;
            return;
        }
        detail.battleResult = (BattleManagerBase.BATTLE_RESULT_TYPE)ReadInt(data, "battle_result", (int)detail.battleResult);
        detail.get_class_chara_experience = ReadInt(data, "get_class_experience", detail.get_class_chara_experience);
        detail.class_chara_experience = ReadInt(data, "class_experience", detail.class_chara_experience);
        detail.class_chara_level = ReadInt(data, "class_level", detail.class_chara_level);
        detail.continue_lose = ReadInt(data, "continue_lose", detail.continue_lose);
        detail._missionRewards = ReadRewards(data, "mission_reward_list", detail._missionRewards);
        detail._victoryRewards = ReadRewards(data, "victory_reward_list", detail._victoryRewards);
        // AchievedInfo.Read keeps each of its lists unchanged when this object lacks that list.
        detail.AchievedInfo.Read(data);

        RankMatchFinishDetail rank = detail as RankMatchFinishDetail;
        if (rank != null)
        {
            rank.user_rank = ReadInt(data, "user_rank", rank.user_rank);
            rank.after_battle_point = ReadInt(data, "after_battle_point", rank.after_battle_point);
            rank.after_master_point = ReadInt(data, "after_master_point", rank.after_master_point);
            rank.successive_win_number = ReadInt(data, "successive_win_number", rank.successive_win_number);
            rank.successive_win_bonus = ReadInt(data, "successive_win_bonus", rank.successive_win_bonus);
            rank.rank_protect_trigger = ReadInt(data, "rank_protect_trigger", rank.rank_protect_trigger);
            rank.rank_protect_setting = ReadInt(data, "rank_protect_setting", rank.rank_protect_setting);
        }
        detail.IsProcessed = true;
    }

    private static int ReadInt(JsonData data, string key, int fallback)
    {
        // A present, non-null value is converted with ToInt; for example, an absent battle_result
        // leaves the detail's battleResult as it was.
        return data.Keys.Contains(key) && data[key] != null ? data[key].ToInt() : fallback;
    }

    private static List<ReceivedReward> ReadRewards(JsonData data, string key, List<ReceivedReward> fallback)
    {
        if (!data.Keys.Contains(key) || data[key] == null || !data[key].IsArray)
        {
            // With no array the old list is kept, or an empty one is given when there was none, so
            // both reward lists end up non-null.
            return fallback ?? new List<ReceivedReward>();
        }
        List<ReceivedReward> rewards = new List<ReceivedReward>();
        for (int i = 0; i < data[key].Count; i++)
        {
            rewards.Add(new ReceivedReward(data[key][i]));
        }
        return rewards;
    }
}
