/*
 * Sends the figures of a finished practice battle and reads what it brought. SetParameter copies
 * the caller's numbers into a new PracticeFinishTaskParam held in Params, and converts only the
 * format through Data.FormatConvertApi. Parse runs only after the base parse succeeds. It replaces
 * Data.PracticeFinish.data with a new detail holding the raw answer, class experience and level,
 * and the achieved info. Rewards from reward_list go into the player's held goods counts.
 */
namespace Wizard
{
    /// <summary>
    /// 練習バトル終了: sends how a practice battle went and reads the experience and the
    /// rewards it brought.
    /// </summary>
    public class PracticeFinishTask : BaseTask
    {
        /// <summary>
        /// The constructor sets only the api type; every request value comes from SetParameter.
        /// </summary>
        public PracticeFinishTask()
        {
            this.type = ApiType.Type.PracticeFinish;
        }

        public void SetParameter(
            int deckNo,
            int isWin,
            int evolutionCount,
            int totalTurn,
            int enemyClassId,
            int difficulty,
            Format format,
            int classId,
            int selfDirectAttackTimes,
            int selfSpellAttackTimes,
            int enemyDirectAttackTimes,
            int enemySpellAttackTimes,
            int enemyDamage,
            int selfDamage,
            int maxDamage,
            int maxDamageCardId,
            int firstPp,
            int maxPp)
        {
            // Each call builds a new param object, so a second call replaces all earlier values
            // instead of merging with them.
            var param = new PracticeFinishTaskParam();
            param.deck_no = deckNo;
            // The outcome is sent as the int the caller gives, not converted from a bool.
            param.is_win = isWin;
            param.evolution_count = evolutionCount;
            param.total_turn = totalTurn;
            param.enemy_class_id = enemyClassId;
            param.difficulty = difficulty;
            param.deck_format = Data.FormatConvertApi(format);
            param.class_id = classId;
            param.self_direct_attack_times = selfDirectAttackTimes;
            param.self_spell_attack_times = selfSpellAttackTimes;
            param.enemy_direct_attack_times = enemyDirectAttackTimes;
            param.enemy_spell_attack_times = enemySpellAttackTimes;
            param.enemy_damage = enemyDamage;
            param.self_damage = selfDamage;
            param.max_damage = maxDamage;
            param.max_damage_card_id = maxDamageCardId;
            param.first_pp = firstPp;
            param.max_pp = maxPp;
            this.Params = param;
        }

        /// <summary>
        /// Reads get_class_experience, class_experience, class_level and achieved_info, and
        /// counts the rewards of reward_list into the goods held.
        /// </summary>
        protected override int Parse()
        {
            // On a failed base parse the code is returned at once, and Data.PracticeFinish keeps
            // the detail of the previous finish.
            var result = base.Parse();
            if (result != Const.FUNCTION_RESULT_TRUE)
            {
                return result;
            }

            // A new detail each time means keys missing from this answer read as 0, not as values
            // left from an earlier battle.
            Data.PracticeFinish.data = new PracticeFinishDetail();
            Data.PracticeFinish.data._responseData = this.ResponseData;

            var jsonData = this.ResponseData["data"];
            // The server's class_experience keys fill the chara-named fields, with 0 when a key is
            // absent.
            Data.PracticeFinish.data.get_class_chara_experience = jsonData.GetValueOrDefault("get_class_experience", 0);
            Data.PracticeFinish.data.class_chara_experience = jsonData.GetValueOrDefault("class_experience", 0);
            Data.PracticeFinish.data.class_chara_level = jsonData.GetValueOrDefault("class_level", 0);
            LitJson.JsonData achievedInfo;
            // achieved_info is optional; without it AchievedInfo stays as the new detail created
            // it.
            if (jsonData.TryGetValue("achieved_info", out achievedInfo))
            {
                Data.PracticeFinish.data.AchievedInfo.Read(achievedInfo);
            }
            LitJson.JsonData rewardList;
            // Rewards are added to the held goods counts and are not stored in the detail.
            if (jsonData.TryGetValue("reward_list", out rewardList))
            {
                PlayerStaticData.UpdateHaveUserGoodsNumByJsonData(rewardList);
            }
            return result;
        }

        /// <summary>
        /// Holds one field per value given to SetParameter, and only SetParameter fills them.
        /// </summary>
        public class PracticeFinishTaskParam : BaseParam
        {
            public int deck_no;
            public int is_win;
            public int evolution_count;
            public int total_turn;
            public int enemy_class_id;
            public int difficulty;
            public int deck_format;
            public int class_id;
            public int self_direct_attack_times;
            public int self_spell_attack_times;
            public int enemy_direct_attack_times;
            public int enemy_spell_attack_times;
            public int enemy_damage;
            public int self_damage;
            public int max_damage;
            public int max_damage_card_id;
            public int first_pp;
            public int max_pp;
        }
    }
}
