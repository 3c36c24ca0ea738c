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

        public FinishTaskParam FinishParam { get; private set; }

        /// <summary>battleResult is 1 while this side's leader stands, 0 once it fell.</summary>
        public virtual void SettingFinishBattleParameter(int classId, int totalTurn, int evolveCount, int enemyEvolveCount, int battleResult, int isRetire)
        {
            FinishParam = new FinishTaskParam();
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
