using System;
using UnityEngine;

/// <summary>
/// Base of the card detail panels: the panel of a follower, of its evolved side and of other
/// cards, each with its header, name, class, cost and skill text in a scroll view; the texts
/// are set and the scroll view's collider fitted to them, and taps on the text open the
/// keyword help.
/// </summary>
public class CardDetailBase : MonoBehaviour
{
	[Serializable]
	public class DetailPanelInfo
	{
		public GameObject _root;
		public UIWidget _bg;
		public UITexture _logImage;
		public UISprite _classBG;
		public UILabel _nameLabel;
		public UILabel _classLabel;
		public UISprite _costSprite;
		public UILabel _costLabel;
		public UIScrollView _scrollView;
		public UILabel _detailLabel;

		private Vector3 _defaultDetailLabelPosition;

		/// <summary>
		/// Keeps the text's first place, which the scroll returns to.
		/// </summary>
		public void Initialize()
		{
			if (_detailLabel != null)
			{
				_defaultDetailLabelPosition = _detailLabel.transform.localPosition;
			}
		}

		public void ResetDetailLabelPosition()
		{
			if (_detailLabel != null)
			{
				_detailLabel.transform.localPosition = _defaultDetailLabelPosition;
			}
		}
	}

	[SerializeField]
	protected DetailPanelInfo _followerPanel = new DetailPanelInfo();
	[SerializeField]
	protected DetailPanelInfo _followerEvoPanel = new DetailPanelInfo();
	[SerializeField]
	protected DetailPanelInfo _nonFollowerPanel = new DetailPanelInfo();

	/// <summary>
	/// Shows the skill text on the panel; with isReset the text goes back to its first place and
	/// the scroll to the top.
	/// </summary>
	protected void SetDescLabelText(DetailPanelInfo panel, string text, bool isWrapText, bool isReset = false)
	{
		if (panel._detailLabel == null)
		{
			return;
		}
		if (isWrapText)
		{
			panel._detailLabel.SetWrapText(text);
		}
		else
		{
			panel._detailLabel.text = text;
		}
		if (isReset)
		{
			panel.ResetDetailLabelPosition();
			if (panel._scrollView != null)
			{
				panel._scrollView.ResetPosition();
			}
		}
		FixCollider(panel);
	}

	/// <summary>
	/// Shows a follower's skill text and that of its evolved side.
	/// </summary>
	protected void SetFollowerDetailLabel(string text, string evoText, bool isWrapText, bool isReset)
	{
		SetDescLabelText(_followerPanel, text, isWrapText, isReset);
		SetDescLabelText(_followerEvoPanel, evoText, isWrapText, isReset);
	}

	/// <summary>
	/// Fits the text's collider, which takes the taps and drags of the scroll, to the text.
	/// </summary>
	protected void FixCollider(DetailPanelInfo panel)
	{
		if (panel._detailLabel == null)
		{
			return;
		}
		BoxCollider collider = panel._detailLabel.GetComponent<BoxCollider>();
		if (collider != null)
		{
			collider.size = new Vector3(panel._detailLabel.width, panel._detailLabel.height, 0f);
		}
	}

	/// <summary>
	/// Keeps the texts' colliders centred on the texts, as their size changes.
	/// </summary>
	protected void AdjustColliderCenter()
	{
		AdjustColliderCenter(_followerPanel);
		AdjustColliderCenter(_followerEvoPanel);
		AdjustColliderCenter(_nonFollowerPanel);
	}

	private static void AdjustColliderCenter(DetailPanelInfo panel)
	{
		if (panel._detailLabel == null)
		{
			return;
		}
		BoxCollider collider = panel._detailLabel.GetComponent<BoxCollider>();
		if (collider != null)
		{
			Vector2 offset = panel._detailLabel.pivotOffset;
			collider.center = new Vector3((0.5f - offset.x) * panel._detailLabel.width, (0.5f - offset.y) * panel._detailLabel.height, 0f);
		}
	}

	/// <summary>
	/// A tap on the skill texts calls onPressKeyword with the card and the text tapped; null
	/// takes the taps away.
	/// </summary>
	protected void SetDetailKeywordEvent(Action<BattleCardBase, GameObject> onPressKeyword, BattleCardBase card)
	{
		foreach (DetailPanelInfo panel in new[] { _followerPanel, _followerEvoPanel, _nonFollowerPanel })
		{
			if (panel._detailLabel == null)
			{
				continue;
			}
			UIEventListener listener = UIEventListener.Get(panel._detailLabel.gameObject);
			if (onPressKeyword == null)
			{
				listener.onClick = null;
			}
			else
			{
				listener.onClick = labelObject => onPressKeyword(card, labelObject);
			}
		}
	}
}
