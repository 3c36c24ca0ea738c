namespace Wizard.Battle.UI
{
    /// <summary>
    /// One thing the battle log tells: its kind, the card it is about, the skill that did it
    /// (none for a side's own actions), its number (damage, healing, a count, a cost...) and
    /// whether it happened in the card's side's turn.
    /// </summary>
    public class BattleLogEntry
    {
        public BattleLogEntry(LogType logType, BattleCardBase card, SkillBase skill, int value, bool isSelfTurn)
        {
            LogType = logType;
            Card = card;
            Skill = skill;
            Value = value;
            IsSelfTurn = isSelfTurn;
        }

        public LogType LogType { get; private set; }
        public BattleCardBase Card { get; private set; }
        public SkillBase Skill { get; private set; }
        public int Value { get; private set; }
        public bool IsSelfTurn { get; private set; }
    }
}
