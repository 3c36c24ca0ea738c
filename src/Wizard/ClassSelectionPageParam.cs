using System.Collections.Generic;

namespace Wizard
{
    /// <summary>
    /// What the class selection page is opened for: the story, a practice battle, or a new deck
    /// (of a format, for a convention or not, of the classes listed; an empty list allows every class).
    /// </summary>
    public class ClassSelectionPageParam
    {
        public enum eMode
        {
            StorySelect,
            PracticeSelect,
            DeckEdit,
        }

        public eMode Mode { get; private set; }
        public Format DeckFormat { get; private set; }
        public ConventionInfo ConventionInfo { get; private set; }
        public List<int> ClassIdList { get; private set; }

        private ClassSelectionPageParam(eMode mode)
        {
            Mode = mode;
            DeckFormat = Data.CurrentFormat;
            ClassIdList = new List<int>();
        }

        public static ClassSelectionPageParam CreateStorySelect()
        {
            return new ClassSelectionPageParam(eMode.StorySelect);
        }

        public static ClassSelectionPageParam CreatePracticeSelect()
        {
            return new ClassSelectionPageParam(eMode.PracticeSelect);
        }

        public static ClassSelectionPageParam CreateDeckEdit(Format format, ConventionInfo conventionInfo, List<int> classIdList)
        {
            var param = new ClassSelectionPageParam(eMode.DeckEdit);
            param.DeckFormat = format;
            param.ConventionInfo = conventionInfo;
            param.ClassIdList = classIdList ?? new List<int>();
            return param;
        }
    }
}
