namespace Wizard
{
	/// <summary>
	/// An emote the AI decided to send, after how many seconds.
	/// </summary>
	public class AIEmoteCmd
	{
		public ClassCharaPrm.EmotionType EmotionType { get; private set; }

		public float Delay { get; private set; }

		public AIEmoteCmd(ClassCharaPrm.EmotionType emotionType, float delay = 0f)
		{
			EmotionType = emotionType;
			Delay = delay;
		}
	}
}
