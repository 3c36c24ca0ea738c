namespace Wizard
{
	/// <summary>
	/// A tag this card gives other cards: the arguments are the words of that tag (name | condition
	/// | arguments).
	/// </summary>
	public class AIAttachTag : AIScriptArgumentExpressions
	{
		public AIPlayTag Tag { get; private set; }

		public AIAttachTag(string text) : base(text) { }

		protected override void InitExpressions(string text)
		{
			var words = AIPlayTagInitializingUtility.SplitTagText(text);
			Tag = words.Count >= AIPlayTag.TAG_WORDS_LENTGH ? AIPlayTagInitializingUtility.CreateAIPlayTagFromWords(words[0], words[1], words[2]) : null;
		}
	}
}
