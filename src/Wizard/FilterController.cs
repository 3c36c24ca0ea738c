using System;
using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// The card filter menu: rows of toggle buttons (class, cost, rarity, card type, card set,
	/// format, favourite, foil, spot cards), each row's first button meaning "all". The state is
	/// turned into a FilterParameter for the card lists.
	/// </summary>
	public class FilterController : MonoBehaviour
	{
		public enum eFILTER_TYPE
		{
			CLASS,
			COST,
			RARITY,
			TYPE,
			CARD_SET,
			FORMAT,
			FAVORITE,
			FOIL,
			SPOT,
			MAX
		}

		/// <summary>The buttons of one filter row; button i shows bit i of the row's flags.</summary>
		[Serializable]
		public class ButtonArray
		{
			public UIButton[] array = new UIButton[0];

			public int Length
			{
				get { return array.Length; }
			}
		}

		private const int ALL_BIT = 0;
		private const string SPR_ON = "on";
		private const string SPR_OFF = "off";

		[SerializeField]
		private ButtonArray[] _buttonArrays = new ButtonArray[0];
		[SerializeField]
		private UIButton _resetButton = null;
		[SerializeField]
		private UIButton _confirmButton = null;

		/// <summary>Raised when the filter changed.</summary>
		public event Action OnValidate;

		/// <summary>Ownership and craftability the lists ask for (see FilterParameter).</summary>
		public int Own { get; set; }
		public int Craftable { get; set; }

		/// <summary>The format the cards must be usable in (Format.All: any).</summary>
		public Format FormatState { get; set; } = Format.All;

		private readonly int[] _flags = new int[(int)eFILTER_TYPE.MAX];
		private readonly bool[] _isGray = new bool[(int)eFILTER_TYPE.MAX];
		private IFormatBehavior _formatBehavior;
		private List<int> _cardSetIds = new List<int>();
		private bool _isSpotCardOnly;

		private void Awake()
		{
			for (int type = 0; type < _buttonArrays.Length; type++)
			{
				for (int i = 0; i < _buttonArrays[type].Length; i++)
				{
					int row = type;
					int bit = i;
					UIEventListener.Get(_buttonArrays[type].array[i].gameObject).onClick = go => OnClickButton((eFILTER_TYPE)row, bit);
				}
			}
			if (_resetButton != null)
			{
				UIEventListener.Get(_resetButton.gameObject).onClick = go => { Reset(); Validate(); };
			}
			if (_confirmButton != null)
			{
				UIEventListener.Get(_confirmButton.gameObject).onClick = go => Hide();
			}
			ResetFlags();
		}

		/// <summary>Takes the card sets of the format's card master for the card set row.</summary>
		public void Initialize(IFormatBehavior formatBehavior)
		{
			_formatBehavior = formatBehavior;
			_cardSetIds = new List<int>();
			if (formatBehavior != null)
			{
				foreach (CardParameter card in CardMaster.GetInstance(formatBehavior.CardMasterId).GetAllParameters())
				{
					if (!_cardSetIds.Contains(card.CardSetId))
					{
						_cardSetIds.Add(card.CardSetId);
					}
				}
				_cardSetIds.Sort();
			}
			ResetFlags();
		}

		/// <summary>The card list shows every row its format allows.</summary>
		public void InitializeFilterForAllCardList()
		{
			SetButtonsToGray(eFILTER_TYPE.FORMAT, _formatBehavior != null && !_formatBehavior.IsShowFormatFilter);
			SetButtonsToGray(eFILTER_TYPE.FAVORITE, _formatBehavior != null && !_formatBehavior.IsShowFavoriteFilter);
			SetButtonsToGray(eFILTER_TYPE.SPOT, _formatBehavior != null && !_formatBehavior.IsShowSpotCardFilter);
		}

		/// <summary>A pack's card list: its cards' card set is fixed, so that row is off.</summary>
		public void InitializeFilterForGachaUI(IList<int> packCardIds)
		{
			SetPackButtonsToGray(true);
			SetButtonsToGray(eFILTER_TYPE.FORMAT, true);
		}

		/// <summary>Destructing lists owned cards only, so ownership and spot rows are off.</summary>
		public void InitializeForCardDestruct(IFormatBehavior formatBehavior)
		{
			Initialize(formatBehavior);
			SetButtonsToGray(eFILTER_TYPE.FORMAT, true);
			SetButtonsToGray(eFILTER_TYPE.FAVORITE, true);
			SetButtonsToGray(eFILTER_TYPE.SPOT, true);
		}

		public void Show()
		{
			gameObject.SetActive(true);
			UpdateButtonStatus();
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		/// <summary>Every row back to "all".</summary>
		public void Reset()
		{
			ResetFlags();
			FormatState = Format.All;
			UpdateButtonStatus();
		}

		private void ResetFlags()
		{
			for (int i = 0; i < _flags.Length; i++)
			{
				_flags[i] = 1 << ALL_BIT;
			}
			_isSpotCardOnly = false;
		}

		/// <summary>A greyed row takes no taps and filters nothing.</summary>
		public void SetButtonsToGray(eFILTER_TYPE type, bool isGray)
		{
			_isGray[(int)type] = isGray;
			if (isGray)
			{
				_flags[(int)type] = 1 << ALL_BIT;
			}
			ButtonArray buttons = GetButtons(type);
			if (buttons == null)
			{
				return;
			}
			foreach (UIButton button in buttons.array)
			{
				button.isEnabled = !isGray;
			}
			UpdateButtonStatus();
		}

		public void SetPackButtonsToGray(bool isGray)
		{
			SetButtonsToGray(eFILTER_TYPE.CARD_SET, isGray);
		}

		/// <summary>Whether the filter lets through only some cards of the row.</summary>
		public bool IsFiltered(eFILTER_TYPE type)
		{
			return !IsBit(type, ALL_BIT);
		}

		private ButtonArray GetButtons(eFILTER_TYPE type)
		{
			return (int)type < _buttonArrays.Length ? _buttonArrays[(int)type] : null;
		}

		private bool IsBit(eFILTER_TYPE type, int bit)
		{
			return (_flags[(int)type] & (1 << bit)) != 0;
		}

		/// <summary>
		/// "All" turns the row's single choices off; a choice turns "all" off and toggles itself,
		/// and the row falls back to "all" when no choice is left.
		/// </summary>
		private void OnClickButton(eFILTER_TYPE type, int bit)
		{
			if (_isGray[(int)type])
			{
				return;
			}
			int flags = _flags[(int)type];
			if (bit == ALL_BIT)
			{
				if ((flags & (1 << ALL_BIT)) != 0)
				{
					return;
				}
				flags = 1 << ALL_BIT;
			}
			else
			{
				flags &= ~(1 << ALL_BIT);
				flags ^= 1 << bit;
				if (flags == 0)
				{
					flags = 1 << ALL_BIT;
				}
			}
			_flags[(int)type] = flags;
			if (type == eFILTER_TYPE.FORMAT)
			{
				FormatState = IsBit(type, 1) && !IsBit(type, 2) ? Format.Rotation
					: IsBit(type, 2) && !IsBit(type, 1) ? Format.Unlimited : Format.All;
			}
			if (type == eFILTER_TYPE.SPOT)
			{
				_isSpotCardOnly = IsBit(type, 1);
			}
			GameMgr.GetIns().GetSoundMgr().PlaySe(IsBit(type, bit) ? Se.TYPE.SYS_TOGGLE_ON : Se.TYPE.SYS_TOGGLE_OFF);
			Validate();
		}

		private void Validate()
		{
			UpdateButtonStatus();
			if (OnValidate != null)
			{
				OnValidate();
			}
		}

		private void UpdateButtonStatus()
		{
			for (int type = 0; type < _buttonArrays.Length && type < _flags.Length; type++)
			{
				for (int i = 0; i < _buttonArrays[type].Length; i++)
				{
					UIButton button = _buttonArrays[type].array[i];
					bool isOn = (_flags[type] & (1 << i)) != 0;
					button.normalSprite = isOn ? SPR_ON : SPR_OFF;
				}
			}
		}

		/// <summary>
		/// The filter as a parameter: the chosen values of each row (bit i of the class row is
		/// class i - 1, with 0 the neutral cards; of the cost row cost i - 1, the last meaning that
		/// cost and above; of the rarity row rarity i; of the type row followers, amulets and
		/// spells; of the card set row the format's card sets in order).
		/// </summary>
		public UIBase_CardManager.FilterParameter GetFilterParameter(UIBase_CardManager.FilterParameter param)
		{
			param.Clans.Clear();
			param.Costs.Clear();
			param.Rarities.Clear();
			param.CharTypes.Clear();
			param.CardSets.Clear();
			for (int bit = 1; bit < 31; bit++)
			{
				if (IsFiltered(eFILTER_TYPE.CLASS) && IsBit(eFILTER_TYPE.CLASS, bit))
				{
					param.Clans.Add((CardBasePrm.ClanType)(bit - 1));
				}
				if (IsFiltered(eFILTER_TYPE.COST) && IsBit(eFILTER_TYPE.COST, bit))
				{
					param.Costs.Add(bit - 1);
				}
				if (IsFiltered(eFILTER_TYPE.RARITY) && IsBit(eFILTER_TYPE.RARITY, bit))
				{
					param.Rarities.Add(bit);
				}
				if (IsFiltered(eFILTER_TYPE.CARD_SET) && IsBit(eFILTER_TYPE.CARD_SET, bit) && bit - 1 < _cardSetIds.Count)
				{
					param.CardSets.Add(_cardSetIds[bit - 1]);
				}
			}
			if (IsFiltered(eFILTER_TYPE.TYPE))
			{
				if (IsBit(eFILTER_TYPE.TYPE, 1))
				{
					param.CharTypes.Add(CardBasePrm.CharaType.NORMAL);
					param.CharTypes.Add(CardBasePrm.CharaType.EVOLUTION);
				}
				if (IsBit(eFILTER_TYPE.TYPE, 2))
				{
					param.CharTypes.Add(CardBasePrm.CharaType.FIELD);
					param.CharTypes.Add(CardBasePrm.CharaType.CHANT_FIELD);
				}
				if (IsBit(eFILTER_TYPE.TYPE, 3))
				{
					param.CharTypes.Add(CardBasePrm.CharaType.SPELL);
				}
			}
			param.Format = FormatState;
			if (IsFiltered(eFILTER_TYPE.FAVORITE))
			{
				UIBase_CardManager.FilterParameter.FavoriteBit favorite = UIBase_CardManager.FilterParameter.FavoriteBit.NONE;
				if (IsBit(eFILTER_TYPE.FAVORITE, 1))
				{
					favorite |= UIBase_CardManager.FilterParameter.FavoriteBit.FAVORITE;
				}
				if (IsBit(eFILTER_TYPE.FAVORITE, 2))
				{
					favorite |= UIBase_CardManager.FilterParameter.FavoriteBit.NOT_FAVORITE;
				}
				param.Favorite = favorite;
			}
			if (IsFiltered(eFILTER_TYPE.FOIL))
			{
				bool foil = IsBit(eFILTER_TYPE.FOIL, 1);
				bool plain = IsBit(eFILTER_TYPE.FOIL, 2);
				param.Foil = foil == plain ? 0 : foil ? 1 : 2;
			}
			if (_isSpotCardOnly)
			{
				param.Own = 1;
			}
			if (Own != 0)
			{
				param.Own = Own;
			}
			if (Craftable != 0)
			{
				param.Craftable = Craftable;
			}
			return param;
		}
	}
}
