using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// A bar that shows a share from 0 to 1. A filled sprite shows it through its fill amount, any
	/// other sprite through its width against the width it had at start. Screens that animate
	/// the bar set Value each frame.
	/// </summary>
	public class UIGauge : MonoBehaviour
	{
		[SerializeField]
		private UIBasicSprite _gaugeSprite = null;

		/// <summary>Marks the end the bar fills from; effects are played there.</summary>
		[SerializeField]
		private Transform _startEdge = null;

		[SerializeField]
		private float _value = 0f;

		private int _fullWidth = -1;

		public float Value
		{
			get { return _value; }
			set
			{
				_value = Mathf.Clamp01(value);
				UpdateGauge();
			}
		}

		private void Awake()
		{
			UpdateGauge();
		}

		/// <summary>The transform at the end the bar fills from.</summary>
		public Transform GetTransformGaugeStartEdge()
		{
			if (_startEdge == null)
			{
				UIWidget widget = GetGaugeSprite();
				Transform parent = widget != null ? widget.transform : transform;
				GameObject edge = new GameObject("GaugeStartEdge");
				edge.layer = parent.gameObject.layer;
				edge.transform.SetParent(parent, false);
				if (widget != null)
				{
					// Middle of the left side: corners are bottom left and top left first.
					Vector3[] corners = widget.localCorners;
					edge.transform.localPosition = Vector3.Lerp(corners[0], corners[1], 0.5f);
				}
				_startEdge = edge.transform;
			}
			return _startEdge;
		}

		private UIBasicSprite GetGaugeSprite()
		{
			if (_gaugeSprite == null)
			{
				_gaugeSprite = GetComponentInChildren<UIBasicSprite>(true);
			}
			return _gaugeSprite;
		}

		private void UpdateGauge()
		{
			UIBasicSprite sprite = GetGaugeSprite();
			if (sprite == null)
			{
				return;
			}
			if (sprite.type == UIBasicSprite.Type.Filled)
			{
				sprite.fillAmount = _value;
				return;
			}
			if (_fullWidth < 0)
			{
				_fullWidth = sprite.width;
			}
			// An empty bar is hidden, as a widget cannot be narrower than its minimum width.
			int width = Mathf.RoundToInt(_fullWidth * _value);
			sprite.enabled = width > 0;
			if (width > 0)
			{
				sprite.width = Mathf.Max(width, sprite.minWidth);
			}
		}
	}
}
