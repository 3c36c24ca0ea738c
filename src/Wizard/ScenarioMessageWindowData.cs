/*
 * Describes one message window update. The type is set by whichever of SetMessage or SetNarration
 * ran last, and stays Unknown until then.
 */
namespace Wizard
{
	public class ScenarioMessageWindowData
	{
		public enum WindowType
		{
			Unknown,
			Message,
			NarrationWithVoice,
			NarrationNoVoice
		}
		public WindowType Type { get; private set; }
		public string Name { get; private set; }
		public string Message { get; private set; }
		public string Narration { get; private set; }
		public int TypewriterEffectSpeed { get; private set; }


		public void SetName(string name)
		{
			Name = name;
		}

		public void SetMessage(string message, int typewriterEffectSpeed)
		{
			Type = WindowType.Message;

			Message = message;
			TypewriterEffectSpeed = typewriterEffectSpeed;
		}

		public void SetNarration(string narration, int typewriterEffectSpeed, bool withVoice)
		{
			// Message and Name are left as they were; the window ignores both for the narration
			// types.
			Type = withVoice ? WindowType.NarrationWithVoice : WindowType.NarrationNoVoice;

			Narration = narration;
			TypewriterEffectSpeed = typewriterEffectSpeed;
		}
	}
}
