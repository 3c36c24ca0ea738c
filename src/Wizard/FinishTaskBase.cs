namespace Wizard
{
    /// <summary>
    /// The request that reports a network battle's end to the game server: the class played,
    /// the turns, both sides' evolutions, the result and whether this side retired.
    /// </summary>
    public class FinishTaskBase : BaseTask
    {
        public class FinishTaskParam : BaseParam
        {
            public int class_id;
            public int total_turn;
            public int evolve_count;
            public int enemy_evolve_count;
            public int battle_result;
            public int is_retire;
            public long end_time;
        }

        /// <summary>The key of the answer's body.</summary>
        protected const string data_str = "data";

        public FinishTaskParam FinishParam { get; private set; }

        /// <summary>The parameters sent; a kind of finish that sends more makes its own.</summary>
        protected virtual FinishTaskParam CreateFinishParam()
        {
            return new FinishTaskParam();
        }

        /// <summary>battleResult is 1 while this side's leader stands, 0 once it fell.</summary>
        public virtual void SettingFinishBattleParameter(int classId, int totalTurn, int evolveCount, int enemyEvolveCount, int battleResult, int isRetire)
        {
            FinishParam = CreateFinishParam();
            FinishParam.class_id = classId;
            FinishParam.total_turn = totalTurn;
            FinishParam.evolve_count = evolveCount;
            FinishParam.enemy_evolve_count = enemyEvolveCount;
            FinishParam.battle_result = battleResult;
            FinishParam.is_retire = isRetire;
            FinishParam.end_time = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            Params = FinishParam;
        }
    }
}
