namespace Wizard
{
    /// <summary>
    /// The request that reports a network battle's end to the game server: the class played,
    /// the turns, both sides' evolutions, the result and whether this side retired.
    /// </summary>
    public class FinishTaskBase : BaseTask
    {
        /// <summary>The key of the response's data block.</summary>
        protected const string data_str = "data";

        /// <summary>The class this side played, as the finish parameters gave it.</summary>
        protected int classId;

        public BattleFinishParam FinishParam { get; private set; }

        /// <summary>battleResult is 1 while this side's leader stands, 0 once it fell.</summary>
        public virtual void SettingFinishBattleParameter(int classId, int totalTurn, int evolveCount, int enemyEvolveCount, int battleResult, int isRetire)
        {
            this.classId = classId;
            FinishParam = CreateBattleFinishParam(classId, totalTurn, evolveCount, enemyEvolveCount, battleResult, isRetire);
            Params = FinishParam;
        }

        /// <summary>The finish parameters; kinds of finish that send more add to them.</summary>
        protected virtual BattleFinishParam CreateBattleFinishParam(int class_id, int total_turn, int evolve_count, int enemy_evolve_count, int battle_result, int is_retire)
        {
            BattleFinishParam param = new BattleFinishParam();
            param.class_id = class_id;
            param.total_turn = total_turn;
            param.evolve_count = evolve_count;
            param.enemy_evolve_count = enemy_evolve_count;
            param.battle_result = battle_result;
            param.is_retire = is_retire;
            param.end_time = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            return param;
        }
    }
}
