/*
 * Reports the end of a story chapter and keeps what the server sends back. The caller picks the
 * regular or limited endpoint in the constructor, then calls one of SetParameter or
 * SetParameterNoBattle; each replaces Params with a new object, so whichever is called last wins.
 * Parse stores the raw response and class experience figures in a fresh Data.StoryFinish.data,
 * reads achievements, and applies reward counts to the player's goods.
 */
using LitJson;

namespace Wizard
{
    /// <summary>
    /// ストーリーの章をクリアする: reports the end of a story chapter (with the battle's figures
    /// when one was fought) and keeps the answer in Data.StoryFinish.
    /// </summary>
    public class StoryFinishTask : BaseTask
    {
        /// <summary>isLimited selects the limited-story endpoint instead of the regular one.</summary>
        public StoryFinishTask(bool isLimited)
        {
            type = isLimited ? ApiType.Type.LimitedStoryFinish : ApiType.Type.StoryFinish;
        }

        /// <summary>
        /// isSuccess is passed on as an int without conversion. This overload always marks the
        /// finish as a battle.
        /// </summary>
        public void SetParameter(
            int storyId,
            int isSuccess,
            int evolveCount,
            int totalTurn,
            int deckNo,
            bool isPreBuildDeck,
            Format deckFormat,
            int classId,
            int playerDirectAttackTimes,
            int playerSpellAttackTimes,
            int enemyDirectAttackTimes,
            int enemySpellAttackTimes,
            int damageToEnemy,
            int damageToPlayer,
            int maxDamage,
            int maxDamageCardId,
            int firstPp,
            int maxPp)
        {
            var param = new StoryFinishTaskParam();
            param.story_id = storyId;
            param.is_success = isSuccess;
            param.evolve_count = evolveCount;
            param.total_turn = totalTurn;
            param.deck_no = deckNo;
            param.is_prebuild_deck = isPreBuildDeck;
            // The Format enum goes through Data.FormatConvertApi to become the int the request
            // carries.
            param.deck_format = Data.FormatConvertApi(deckFormat);
            param.class_id = classId;
            param.player_direct_attack_times = playerDirectAttackTimes;
            param.player_spell_attack_times = playerSpellAttackTimes;
            param.enemy_direct_attack_times = enemyDirectAttackTimes;
            param.enemy_spell_attack_times = enemySpellAttackTimes;
            param.damage_to_enemy = damageToEnemy;
            param.damage_to_player = damageToPlayer;
            param.max_damage = maxDamage;
            param.max_damage_card_id = maxDamageCardId;
            param.first_pp = firstPp;
            param.max_pp = maxPp;
            param.is_battle = true;
            this.Params = param;
        }

        /// <summary>A chapter cleared with no battle (or with it skipped): only the story is sent.</summary>
        public void SetParameterNoBattle(int storyId)
        {
            // Every battle figure keeps its default of 0 or false.
            var param = new StoryFinishTaskParam();
            param.story_id = storyId;
            // A finish without a battle is always sent as a success.
            param.is_success = 1;
            param.is_battle = false;
            this.Params = param;
        }

        protected override int Parse()
        {
            int result = base.Parse();
            // Any result other than 1 counts as a failure here. Data.StoryFinish is then left as
            // it was.
            if (result != 1)
            {
                // The failing result code is handed on before returning, so recovery data can be
                // removed when the battle had already ended.
                this.DeleteRecoveryFileIfBattleAlreadyEnded(result);
                return result;
            }

            // A new detail replaces the previous one, so nothing carries over from an earlier chapter.
            Data.StoryFinish.data = new StoryFinishDetail();
            // The raw response is kept so readers can reach fields not copied out below.
            Data.StoryFinish.data._responseData = this.ResponseData;
            JsonData jsonData = this.ResponseData["data"];
            // Experience and level default to 0 when the server omits them.
            Data.StoryFinish.data.get_class_chara_experience = jsonData.GetValueOrDefault("get_class_experience", 0);
            Data.StoryFinish.data.class_chara_experience = jsonData.GetValueOrDefault("class_experience", 0);
            Data.StoryFinish.data.class_chara_level = jsonData.GetValueOrDefault("class_level", 0);

            JsonData achievedInfo;
            // Achievements and rewards are optional. When absent, the fresh detail's AchievedInfo
            // stays as constructed and the goods counts are untouched.
            if (jsonData.TryGetValue("achieved_info", out achievedInfo))
            {
                Data.StoryFinish.data.AchievedInfo.Read(achievedInfo);
            }
            JsonData rewardList;
            if (jsonData.TryGetValue("reward_list", out rewardList))
            {
                PlayerStaticData.UpdateHaveUserGoodsNumByJsonData(rewardList);
            }
            return result;
        }

        public class StoryFinishTaskParam : BaseParam
        {
            public int story_id;
            public int is_success;
            public bool is_battle;
            public int evolve_count;
            public int total_turn;
            public int deck_no;
            public bool is_prebuild_deck;
            public int deck_format;
            public int class_id;
            public int player_direct_attack_times;
            public int player_spell_attack_times;
            public int enemy_direct_attack_times;
            public int enemy_spell_attack_times;
            public int damage_to_enemy;
            public int damage_to_player;
            public int max_damage;
            public int max_damage_card_id;
            public int first_pp;
            public int max_pp;
        }
    }
}
