using System.Collections.Generic;

namespace Wizard
{
    /// <summary>
    /// A tag of a scenario: a place in its command list that a jump goes to.
    /// </summary>
    public class ScenarioTagData
    {
        public string TagId { get; private set; }
        public int CommandExecListIndex { get; private set; }

        public ScenarioTagData(string tagId, int commandExecListIndex)
        {
            TagId = tagId;
            CommandExecListIndex = commandExecListIndex;
        }
    }

    /// <summary>
    /// The tags of the running scenario, by id; a tag registered again moves to its new place.
    /// </summary>
    public class ScenarioTagsManager
    {
        private readonly Dictionary<string, ScenarioTagData> _tags = new Dictionary<string, ScenarioTagData>();

        public void RegisterTagData(ScenarioTagData tagData)
        {
            _tags[tagData.TagId] = tagData;
        }

        /// <summary>The tag of that id, or null when the scenario has none.</summary>
        public ScenarioTagData FindTagData(string tagId)
        {
            ScenarioTagData tagData;
            return _tags.TryGetValue(tagId, out tagData) ? tagData : null;
        }

        public void Clear()
        {
            _tags.Clear();
        }
    }
}
