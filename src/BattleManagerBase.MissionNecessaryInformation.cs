using System.Collections.Generic;

public abstract partial class BattleManagerBase
{
    /// <summary>
    /// What a quest battle's missions count, by name, as the quest set them out; a record keeps it
    /// so that a rebuilt battle counts the same.
    /// </summary>
    public class MissionNecessaryInformation
    {
        private readonly Dictionary<string, int> _originalTargets;

        public MissionNecessaryInformation(Dictionary<string, int> originalTargets)
        {
            _originalTargets = originalTargets ?? new Dictionary<string, int>();
        }

        public Dictionary<string, int> GetOriginalTargetDictionary()
        {
            return _originalTargets;
        }
    }
}
