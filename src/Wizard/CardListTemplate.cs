using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// One card of a card list: its picture, frame and labels, the number held (with spot cards),
	/// the "new" mark and the number of comments on it.
	/// </summary>
	public class CardListTemplate : MonoBehaviour
	{
		public static readonly Color NORMAL_COLOR_COST_LABEL_OUTLINE = new Color(0.1f, 0.25f, 0.45f, 1f);
		public static readonly Color NORMAL_COLOR_ATK_LABEL_OUTLINE = new Color(0.35f, 0.25f, 0.05f, 1f);
		public static readonly Color NORMAL_COLOR_LIFE_LABEL_OUTLINE = new Color(0.45f, 0.05f, 0.05f, 1f);
		public static readonly Color NORMAL_COLOR_PREMIRE_CARD_NAME_OUTLINE = new Color(0.45f, 0.35f, 0.05f, 1f);
		public static readonly Color DARK_COLOR_COST_LABEL_OUTLINE = new Color(0.05f, 0.12f, 0.22f, 1f);
		public static readonly Color DARK_COLOR_ATK_LABEL_OUTLINE = new Color(0.17f, 0.12f, 0.02f, 1f);
		public static readonly Color DARK_COLOR_LIFE_LABEL_OUTLINE = new Color(0.22f, 0.02f, 0.02f, 1f);
		public static readonly Color DARK_COLOR_PREMIRE_CARD_NAME_OUTLINE = new Color(0.22f, 0.17f, 0.02f, 1f);

		private static readonly Color GRAY_COLOR = new Color(0.4f, 0.4f, 0.4f, 1f);
		private const string SPOT_CARD_NUM_FORMAT = "+{0}";

		public UITexture _cardTexture;
		public UISprite _frameSprite;
		public UILabel _costLabel;
		public UILabel _atkLabel;
		public UILabel _lifeLabel;
		public UILabel _nameLabel;
		public UILabel _numLabel;
		public UILabel _spotCardNumLabel;
		public UISprite _newLabel;
		public GameObject _commentObj;
		public UILabel _commentNumLabel;

		public int CardId { get; private set; }
		/// <summary>The card is banned in the format shown.</summary>
		public bool IsBanCard { get; set; }
		/// <summary>The format allows fewer copies of the card than usual.</summary>
		public bool IsLimitNum { get; set; }
		/// <summary>The number shown counts spot cards.</summary>
		public bool IsIncludingSpotCard { get { return _spotCardNum > 0; } }
		/// <summary>Comments posted on the card.</summary>
		public int CommentNum { get; set; }

		private int _num;
		private int _spotCardNum;
		private bool _isShowNum = true;
		private bool _isGray;

		public void SetId(int cardId)
		{
			CardId = cardId;
			gameObject.name = cardId.ToString();
		}

		public void SetNum(int num, int spotCardNum = 0)
		{
			_num = num;
			_spotCardNum = spotCardNum;
			UpdateNum();
		}

		public int GetNum()
		{
			return _num;
		}

		public int GetSpotCardNum()
		{
			return _spotCardNum;
		}

		public bool IsShowNum()
		{
			return _isShowNum;
		}

		public void ShowNum()
		{
			_isShowNum = true;
			UpdateNum();
		}

		public void HideNum()
		{
			_isShowNum = false;
			UpdateNum();
		}

		private void UpdateNum()
		{
			if (_numLabel != null)
			{
				_numLabel.gameObject.SetActive(_isShowNum);
				_numLabel.text = "×" + _num;
			}
			if (_spotCardNumLabel != null)
			{
				_spotCardNumLabel.gameObject.SetActive(_isShowNum && _spotCardNum > 0);
				_spotCardNumLabel.text = string.Format(SPOT_CARD_NUM_FORMAT, _spotCardNum);
			}
		}

		public void SetScale(float scale)
		{
			transform.localScale = Vector3.one * scale;
		}

		public void SetParentAndResetPos(Transform parent)
		{
			transform.parent = parent;
			transform.localPosition = Vector3.zero;
		}

		public void SetNewLabelPos(Vector3 position)
		{
			if (_newLabel != null)
			{
				_newLabel.transform.localPosition = position;
			}
		}

		/// <summary>Raises every widget of the card by depth, to draw it over what it lies on.</summary>
		public void AddDepth(int depth)
		{
			foreach (UIWidget widget in GetComponentsInChildren<UIWidget>(true))
			{
				widget.depth += depth;
			}
		}

		/// <summary>Makes the frame take taps, over the given part of its size; the listener of its taps.</summary>
		public UIEventListener AddColliderToFrame(float scale = 1f)
		{
			GameObject target = _frameSprite != null ? _frameSprite.gameObject : gameObject;
			BoxCollider collider = target.GetComponent<BoxCollider>();
			if (collider == null)
			{
				collider = target.AddComponent<BoxCollider>();
			}
			if (_frameSprite != null)
			{
				collider.size = new Vector3(_frameSprite.width * scale, _frameSprite.height * scale, 0f);
			}
			return UIEventListener.Get(target);
		}

		/// <summary>The card drawn as it is (not greyed).</summary>
		public void AttachShaders(CardMaster.CardMasterId cardMasterId)
		{
			SetGray(false);
		}

		/// <summary>The card drawn greyed, as one not held.</summary>
		public void AttachGrayShader()
		{
			SetGray(true);
		}

		public void ResetMaterial()
		{
			SetGray(false);
		}

		/// <summary>The picture drawn from its texture alone, without the card's material.</summary>
		public void ReplaceMaterialToTexture()
		{
			if (_cardTexture != null)
			{
				_cardTexture.material = null;
			}
		}

		private void SetGray(bool isGray)
		{
			_isGray = isGray;
			Color color = isGray ? GRAY_COLOR : Color.white;
			if (_cardTexture != null)
			{
				_cardTexture.color = color;
			}
			if (_frameSprite != null)
			{
				_frameSprite.color = color;
			}
		}

		public bool IsGray()
		{
			return _isGray;
		}

		public void ShowCardComment()
		{
			if (_commentObj != null)
			{
				_commentObj.SetActive(true);
			}
		}

		public void HideCardComment()
		{
			if (_commentObj != null)
			{
				_commentObj.SetActive(false);
			}
		}

		public void UpdateCardCommentNum()
		{
			CommentNum = Zenvalor.CardCommentNtManager.GetInstance().GetCommentNum(CardId);
			if (_commentNumLabel != null)
			{
				_commentNumLabel.text = CommentNum.ToString();
			}
		}

		/// <summary>
		/// The template in its plainest form: the picture, the frame, the labels and the marks the
		/// lists set.
		/// </summary>
		public static GameObject BuildPrefab()
		{
			GameObject root = new GameObject("CardListTemplate");
			CardListTemplate template = root.AddComponent<CardListTemplate>();
			template._cardTexture = PrefabBuilder.Texture(root, "CardTexture", 200, 260);
			template._frameSprite = PrefabBuilder.Sprite(root, "Frame", 200, 260);
			template._costLabel = PrefabBuilder.Label(root, "Cost");
			template._atkLabel = PrefabBuilder.Label(root, "Atk");
			template._lifeLabel = PrefabBuilder.Label(root, "Life");
			template._nameLabel = PrefabBuilder.Label(root, "Name");
			template._numLabel = PrefabBuilder.Label(root, "Num");
			template._spotCardNumLabel = PrefabBuilder.Label(root, "SpotCardNum");
			template._newLabel = PrefabBuilder.Sprite(root, "New", 60, 30);
			template._commentObj = PrefabBuilder.Child(root, "Comment");
			template._commentNumLabel = PrefabBuilder.Label(template._commentObj, "CommentNum");
			template._commentObj.SetActive(false);
			return root;
		}
	}
}
