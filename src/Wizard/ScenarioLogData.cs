/*
 * Holds one backlog entry. Its kind is set by whichever of SetMessage, SetChoices or SetNarration
 * ran last; until one of them runs, Type stays Unknown and the backlog skips the entry. SetName
 * only fills in the speaker and leaves Type alone.
 */
using System;
using System.Collections.Generic;

namespace Wizard
{
	public class ScenarioLogData
	{
		public enum LogType
		{
			Unknown,
			Message,
			Choices,
			NarrationWithVoice,
			NarrationNoVoice
		}

		public string TextId { get; private set; }
		public LogType Type { get; private set; }
		public string Name { get; private set; }
		public string Message { get; private set; }
		public Action VoicePlayButtonClickCallback { get; private set; }

		public IReadOnlyList<string> ChoiceTextList { get; private set; }
		public int ChosenIndex { get; private set; }

		public string Narration { get; private set; }


		public void SetName(string name)
		{
			Name = name;
		}

		public void SetMessage(string textId, string message)
		{
			Type = LogType.Message;

			TextId = textId;
			Message = message;
		}

		public void SetVoicePlayButtonClickCallback(Action callback)
		{
			// When ScenarioUI.IsPlayVoice is false, the callback is dropped and the property keeps
			// its earlier value, which is null if it was never set.
			if (!ScenarioUI.IsPlayVoice)
			{
				return;
			}

			VoicePlayButtonClickCallback = callback;
		}

		public void SetChoices(string textId, IReadOnlyList<string> choiceTextList, int chosenIndex)
		{
			Type = LogType.Choices;

			TextId = textId;
			ChoiceTextList = choiceTextList;
			ChosenIndex = chosenIndex;
		}

		public void SetNarration(string textId, string narration, Action voicePlayButtonClickCallback = null)
		{
			TextId = textId;

			// Type follows the argument, not the stored callback. With voice playback off, the
			// entry becomes NarrationWithVoice but has no callback, and its log plate then hides
			// the play button.
			var isVoice = voicePlayButtonClickCallback != null;
			Type = isVoice ? LogType.NarrationWithVoice : LogType.NarrationNoVoice;

			Narration = narration;

			SetVoicePlayButtonClickCallback(voicePlayButtonClickCallback);
		}
	}
}
