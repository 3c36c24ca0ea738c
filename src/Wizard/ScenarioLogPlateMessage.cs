/*
 * Fills a backlog plate with the speaker name, the wrapped text and an optional voice replay
 * button.
 */
using Cute;
using System;
using UnityEngine;

namespace Wizard
{
	public class ScenarioLogPlateMessage : ScenarioLogPlateBase
	{
		[SerializeField]
		private UILabel _nameLabel;

		[SerializeField]
		private UILabel _messageLabel;

		[SerializeField]
		private GameObject _voicePlayButton;


		public void Init(string name, string message, Action voicePlayButtonClickCallback)
		{
			_nameLabel.text = name;
			_messageLabel.SetWrapText(message);

			_voicePlayButton.SetActive(voicePlayButtonClickCallback != null);
			// Assignment replaces any earlier handler, so initializing again never stacks clicks.
			// The button is hidden anyway when the callback is null.
			UIEventListener.Get(_voicePlayButton).onClick = _ => voicePlayButtonClickCallback?.Call();
		}
	}
}
