/*
 * Drives the in-scenario text window. Each UpdateMessageWindow call resets the window, then fills
 * in the name and text according to the data's type and sets the typewriter speed. Callers then
 * register a finish callback, start the typewriter, and toggle the end and auto-play indicators
 * themselves. For alphabet languages, Init enlarges the window vertically with fixed layout
 * values.
 */
using UnityEngine;

namespace Wizard
{
	public class ScenarioMessageWindow : MonoBehaviour
	{
		private readonly Color MessageLabelColor = new Color(255f / 255f, 253f / 255f, 235f / 255f);
		private readonly Color NarrationWithVoiceLabelColor = new Color(255f / 255f, 253f / 255f, 235f / 255f);

		private readonly Color NarrationNoVoiceLabelColor = new Color(200f / 255f, 200f / 255f, 176f / 255f);

		/// <summary>
		/// Fixed layout values written by the size expansion; they overwrite the prefab's sizes and
		/// positions outright.
		/// </summary>
		private const int EXPANSION_WINDOW_SPRITE_HEIGHT = 284;

		private const int EXPANSION_NAME_BOX_POS_X = -481;
		private const int EXPANSION_NAME_BOX_POS_Y = 194;

		private const int EXPANSION_MESSAGE_LABEL_POS_Y = 180;
		private const int EXPANSION_MESSAGE_LABEL_WIDTH = 860;
		private const int EXPANSION_MESSAGE_LABEL_HEIGHT = 170;
		private const int EXPANSION_MESSAGE_LABEL_SPACING_Y = 10;

		private const int MIN_NAME_UNDERLINE_WIDTH = 200;

		private const int DIFF_NAME_UNDERLINE_AND_LABEL_WIDTH = 48;

		private const int BORDER_NAME_LABEL_WIDTH = 168;


		[SerializeField]
		private UIWidget _widget;

		[SerializeField]
		private UISprite _windowSprite;

		[SerializeField]
		private GameObject _nameBox;

		[SerializeField]
		private UILabel _nameLabel;

		[SerializeField]
		private UISprite _nameUnderlineSprite;

		[SerializeField]
		private UILabel _messageLabel;

		[SerializeField]
		private TypewriterEffect _messageTypewriterEffect;

		[SerializeField]
		private GameObject _messageEndIcon;

		[SerializeField]
		private GameObject _scenarioEndIcon;

		[SerializeField]
		private UILabel _autoPlayingLabel;

		private bool _hasMessage;


		private void Start()
		{
			ApplyFontToNameLabel();
		}

		/// <summary>
		/// Shows the window and clears it before adjusting the size. The expansion writes absolute
		/// values, so calling Init again produces the same layout.
		/// </summary>
		public void Init()
		{
			SetActive(true);
			ResetMessageWindow();

			AdjustSizeByLanguage();
		}

		private void ApplyFontToNameLabel()
		{
			// Only changes a label that has no bitmap font and whose TrueType font is not already
			// the game font.
			if (_nameLabel.bitmapFont == null &&
				_nameLabel.trueTypeFont != Global.GAME_FONT)
			{
				_nameLabel.trueTypeFont = Global.GAME_FONT;
			}
		}

		private void AdjustSizeByLanguage()
		{
			if (!Global.IsAlphabetLanguage())
			{
				return;
			}

			// 【メモ】本来は横幅拡張に対応する形が望ましいが、消費工数圧縮のため縦幅拡張を採用
			ExpandHeight();
		}

		private void ExpandWidth()
		{
			UIUtil.SetPositionX(_nameBox.transform, EXPANSION_NAME_BOX_POS_X);

			_messageLabel.width = EXPANSION_MESSAGE_LABEL_WIDTH;
		}

		private void ExpandHeight()
		{
			_windowSprite.height = EXPANSION_WINDOW_SPRITE_HEIGHT;

			UIUtil.SetPositionY(_nameBox.transform, EXPANSION_NAME_BOX_POS_Y);

			UIUtil.SetPositionY(_messageLabel.transform, EXPANSION_MESSAGE_LABEL_POS_Y);
			_messageLabel.spacingY = EXPANSION_MESSAGE_LABEL_SPACING_Y;
			_messageLabel.height = EXPANSION_MESSAGE_LABEL_HEIGHT;
		}

		public void UpdateMessageWindow(ScenarioMessageWindowData data)
		{
			// An Unknown type leaves the window in its reset state: no name, no text, and no
			// typewriter run, because _hasMessage stays false. Narration never calls SetName, so
			// the name box stays hidden.
			ResetMessageWindow();

			switch (data.Type)
			{
				case ScenarioMessageWindowData.WindowType.Message:
					SetName(data.Name);
					SetMessage(data.Message, data.TypewriterEffectSpeed, MessageLabelColor);
					break;
				case ScenarioMessageWindowData.WindowType.NarrationWithVoice:
					SetMessage(data.Narration, data.TypewriterEffectSpeed, NarrationWithVoiceLabelColor);
					break;
				case ScenarioMessageWindowData.WindowType.NarrationNoVoice:
					SetMessage(data.Narration, data.TypewriterEffectSpeed, NarrationNoVoiceLabelColor);
					break;
			}
		}

		private void ResetMessageWindow()
		{
			// Ends any running typewriter before clearing the label, and hides both end icons; the
			// auto-play label is left as it was.
			_nameBox.SetActive(false);

			_hasMessage = false;
			FinishMessageTypewriterEffect();

			_messageLabel.text = string.Empty;
			_messageLabel.alpha = 0;
			_messageTypewriterEffect.IsSetAlpha = true;

			_messageEndIcon.SetActive(false);
			_scenarioEndIcon.SetActive(false);
		}

		private void SetName(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return;
			}

			_nameBox.SetActive(true);
			_nameLabel.text = name;

			// The underline is the label width plus 48 once the name is wider than 168, and 200
			// otherwise. A 200-wide name gets 248; a 150-wide name gets 200.
			_nameUnderlineSprite.width = _nameLabel.width > BORDER_NAME_LABEL_WIDTH
				? _nameLabel.width + DIFF_NAME_UNDERLINE_AND_LABEL_WIDTH
				: MIN_NAME_UNDERLINE_WIDTH;
		}

		private void SetMessage(string message, int typewriterEffectSpeed, Color labelColor)
		{
			_hasMessage = true;

			_messageLabel.SetWrapText(message);
			_messageLabel.color = labelColor;

			_messageTypewriterEffect.charsPerSecond = typewriterEffectSpeed;
		}

		public void SetMessageTypewriterEffectFinishCallback(EventDelegate callback)
		{
			// Clearing first keeps exactly one finish callback registered across messages.
			_messageTypewriterEffect.onFinished.Clear();
			_messageTypewriterEffect.onFinished.Add(callback);
		}

		public void BeginMessageTypewriterEffect()
		{
			// Only restarts when SetMessage has run since the last reset, so an empty window never
			// animates.
			if (_hasMessage)
			{
				_messageTypewriterEffect.ResetToBeginning();
			}
		}

		public void FinishMessageTypewriterEffect()
		{
			_messageTypewriterEffect.Finish();
		}

		public void SetActiveMessageEndIcon(bool flag)
		{
			_messageEndIcon.SetActive(flag);
		}

		public void SetActiveScenarioEndIcon(bool flag)
		{
			_scenarioEndIcon.SetActive(flag);
		}

		public void SetActiveAutoPlayingLabel(bool flag)
		{
			_autoPlayingLabel.gameObject.SetActive(flag);
		}

		public void SetActive(bool flag)
		{
			// Hides by alpha rather than by deactivating the GameObject, so its components keep
			// running.
			_widget.alpha = flag ? 1 : 0;
		}
	}
}
