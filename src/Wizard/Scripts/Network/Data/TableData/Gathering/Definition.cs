namespace Wizard.Scripts.Network.Data.TableData.Gathering
{
    /// <summary>The numbers a convention's room battles are given to the server by.</summary>
    public static class Definition
    {
        /// <summary>The kind of a convention room battle (the room types of the room server).</summary>
        public enum ConventionRoomBattleType
        {
            Bo1 = 1,
            twoPickBo1 = 2,
            MillBo1 = 3,
            Bo3 = 4,
            Bo5 = 5,
            CubeBo1 = 6,
            Hof = 7,
            twoPickBo3 = 8,
            twoPickBo5 = 9,
            Windfall = 10,
        }

        /// <summary>Whether a convention room battle counts for the ranking.</summary>
        public enum ConventionRoomBattleRanked
        {
            Casual = 0,
            Ranked = 1,
        }
    }
}
