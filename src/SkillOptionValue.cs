using System.Collections.Generic;
using System.Linq;
using Wizard;

/// <summary>
/// The options of a skill ("add_offense=2&amp;add_life={me.inplay.unit.count}"). A value is read
/// as written (GetOption) or worked out as a number (GetInt): whole numbers, variables in braces
/// and other options in braces, joined by + - * / and % (remainder), with the usual precedence
/// and parentheses. Variables read the battle given to SetupFilterVariable.
/// </summary>
public class SkillOptionValue
{
	private readonly string _text;
	private readonly List<SkillFilterCreator.ContentInfo> _infos;
	private readonly Dictionary<string, VariableSkillFilterCollection> _variables = new Dictionary<string, VariableSkillFilterCollection>();

	private BattlePlayerReadOnlyInfoPair _playerInfoPair;
	private BattlePlayerReadOnlyInfoPair _pastPlayerInfoPair;
	private BattleCardBase _ownerCard;
	private SkillBase _skill;
	private SkillConditionCheckerOption _checkerOption;

	public SkillOptionValue(string text)
		: this(SkillCreator.ParseContentInfos(text))
	{
		_text = text ?? string.Empty;
	}

	public SkillOptionValue(List<SkillFilterCreator.ContentInfo> infos)
	{
		_infos = infos ?? new List<SkillFilterCreator.ContentInfo>();
		_text = string.Join("&", _infos.Select(i => i.ToString()).ToArray());
	}

	/// <summary>
	/// Sets the battle the variables of the options read: the sides (and the sides as they were
	/// before, for past conditions), the card that owns the skill, the skill, and what happened.
	/// </summary>
	public void SetupFilterVariable(BattlePlayerReadOnlyInfoPair playerInfoPair, BattlePlayerReadOnlyInfoPair pastPlayerInfoPair, BattleCardBase ownerCard, bool isPrePlay, SkillBase skill, SkillConditionCheckerOption checkerOption)
	{
		_playerInfoPair = playerInfoPair;
		_pastPlayerInfoPair = pastPlayerInfoPair;
		_ownerCard = ownerCard;
		_skill = skill;
		_checkerOption = checkerOption;
	}

	private SkillFilterCreator.ContentInfo Find(SkillFilterCreator.ContentKeyword keyword)
	{
		string name = keyword.ToStringCustom();
		return _infos.FirstOrDefault(i => i.Name == name);
	}

	public bool HasInfoByName(SkillFilterCreator.ContentKeyword keyword)
	{
		return Find(keyword) != null;
	}

	/// <summary>
	/// The value of an option as written, or defaultValue when the skill has no such option.
	/// </summary>
	public string GetOption(SkillFilterCreator.ContentKeyword keyword, string defaultValue = null)
	{
		var info = Find(keyword);
		return info == null ? defaultValue : info.Value;
	}

	public string GetString(SkillFilterCreator.ContentKeyword keyword, string defaultValue)
	{
		return GetOption(keyword, defaultValue);
	}

	/// <summary>
	/// The value of an option worked out as a number, or defaultValue when the skill has no such
	/// option or its value is not a number.
	/// </summary>
	public int GetInt(SkillFilterCreator.ContentKeyword keyword, int defaultValue = 0)
	{
		var info = Find(keyword);
		int value;
		if (info == null || !TryParseInt(info.Value, out value))
		{
			return defaultValue;
		}
		return value;
	}

	/// <summary>
	/// Works out an expression of numbers, variables and options; 0 when it is not one.
	/// </summary>
	public int ParseInt(string text)
	{
		int value;
		return TryParseInt(text, out value) ? value : 0;
	}

	public Wizard.Battle.UI.SkillGainType GetShieldSkillGainType(SkillFilterCreator.ContentKeyword keyword)
	{
		switch (GetOption(keyword, string.Empty))
		{
		case "all":
			return Wizard.Battle.UI.SkillGainType.ShieldAll;
		case "skill":
			return Wizard.Battle.UI.SkillGainType.ShieldSkill;
		case "spell":
			return Wizard.Battle.UI.SkillGainType.ShieldSpell;
		case "attack":
			return Wizard.Battle.UI.SkillGainType.ShieldAttack;
		default:
			return Wizard.Battle.UI.SkillGainType.Null;
		}
	}

	public override string ToString()
	{
		return _text;
	}

	#region token lists

	/// <summary>
	/// The card ids of a token option, "id:id:id", before any '$' part; an id given twice makes two
	/// tokens.
	/// </summary>
	public static IEnumerable<int> ParseOptionTokenID(string text)
	{
		var ids = new List<int>();
		if (string.IsNullOrEmpty(text))
		{
			return ids;
		}
		string list = text.Split('$')[0];
		foreach (var part in list.Split(':', ','))
		{
			int id;
			if (int.TryParse(part.Trim().Trim('(', ')'), out id))
			{
				ids.Add(id);
			}
		}
		return ids;
	}

	/// <summary>
	/// The number of tokens a token option names after '$' ("100011010$2"), or -1 when it names none.
	/// </summary>
	public static int ParseTokenOption(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return -1;
		}
		foreach (var part in text.Split('$').Skip(1))
		{
			int count;
			if (int.TryParse(part.Trim().Trim('(', ')'), out count))
			{
				return count;
			}
		}
		return -1;
	}

	/// <summary>
	/// Whether a value reads a variable (anything in braces).
	/// </summary>
	public static bool IsContainVariableValue(string text)
	{
		return !string.IsNullOrEmpty(text) && text.Contains("{");
	}

	#endregion

	#region expressions

	private bool TryParseInt(string text, out int value)
	{
		value = 0;
		if (text == null)
		{
			return false;
		}
		var reader = new ExpressionReader(text, this);
		if (!reader.TryRead(out value))
		{
			value = 0;
			return false;
		}
		return true;
	}

	private int ReadVariable(string name)
	{
		string trimmed = name.Trim();
		// another option of the skill
		var info = _infos.FirstOrDefault(i => i.Name == trimmed);
		if (info != null && info.Value != null && !info.Value.Contains("{" + trimmed + "}"))
		{
			return ParseInt(info.Value);
		}
		BattlePlayerReadOnlyInfoPair pair = _playerInfoPair;
		BattleCardBase owner = _ownerCard ?? (_skill != null ? _skill.SkillPrm.ownerCard : null);
		if (pair == null && owner != null)
		{
			pair = new BattlePlayerReadOnlyInfoPair(owner.SelfBattlePlayer, owner.OpponentBattlePlayer);
		}
		if (pair == null)
		{
			return 0;
		}
		VariableSkillFilterCollection collection;
		if (!_variables.TryGetValue(trimmed, out collection))
		{
			collection = new VariableSkillFilterCollection();
			SkillFilterCreator.SetupVariable(collection, trimmed, owner, _skill);
			_variables.Add(trimmed, collection);
		}
		return collection.Evaluate(pair, _pastPlayerInfoPair ?? pair, _checkerOption ?? new SkillConditionCheckerOption(), this);
	}

	/// <summary>
	/// Reads "term (op term)*" with * / % before + -.
	/// </summary>
	private class ExpressionReader
	{
		private readonly string _text;
		private readonly SkillOptionValue _owner;
		private int _pos;

		public ExpressionReader(string text, SkillOptionValue owner)
		{
			_text = text;
			_owner = owner;
		}

		public bool TryRead(out int value)
		{
			_pos = 0;
			if (!TryReadSum(out value))
			{
				return false;
			}
			SkipSpaces();
			return _pos == _text.Length;
		}

		private void SkipSpaces()
		{
			while (_pos < _text.Length && char.IsWhiteSpace(_text[_pos]))
			{
				_pos++;
			}
		}

		private bool TryReadSum(out int value)
		{
			if (!TryReadProduct(out value))
			{
				return false;
			}
			while (true)
			{
				SkipSpaces();
				if (_pos >= _text.Length || (_text[_pos] != '+' && _text[_pos] != '-'))
				{
					return true;
				}
				char op = _text[_pos++];
				int right;
				if (!TryReadProduct(out right))
				{
					return false;
				}
				value = op == '+' ? value + right : value - right;
			}
		}

		private bool TryReadProduct(out int value)
		{
			if (!TryReadTerm(out value))
			{
				return false;
			}
			while (true)
			{
				SkipSpaces();
				if (_pos >= _text.Length || "*/%".IndexOf(_text[_pos]) < 0)
				{
					return true;
				}
				char op = _text[_pos++];
				int right;
				if (!TryReadTerm(out right))
				{
					return false;
				}
				if (op == '*')
				{
					value *= right;
				}
				else if (right == 0)
				{
					value = 0;
				}
				else
				{
					value = op == '/' ? value / right : value % right;
				}
			}
		}

		private bool TryReadTerm(out int value)
		{
			value = 0;
			SkipSpaces();
			if (_pos >= _text.Length)
			{
				return false;
			}
			char c = _text[_pos];
			if (c == '-')
			{
				_pos++;
				if (!TryReadTerm(out value))
				{
					return false;
				}
				value = -value;
				return true;
			}
			if (c == '(')
			{
				_pos++;
				if (!TryReadSum(out value))
				{
					return false;
				}
				SkipSpaces();
				if (_pos >= _text.Length || _text[_pos] != ')')
				{
					return false;
				}
				_pos++;
				return true;
			}
			if (c == '{')
			{
				int depth = 0;
				int start = _pos + 1;
				for (; _pos < _text.Length; _pos++)
				{
					if (_text[_pos] == '{')
					{
						depth++;
					}
					else if (_text[_pos] == '}' && --depth == 0)
					{
						break;
					}
				}
				if (_pos >= _text.Length)
				{
					return false;
				}
				value = _owner.ReadVariable(_text.Substring(start, _pos - start));
				_pos++;
				return true;
			}
			int begin = _pos;
			while (_pos < _text.Length && char.IsDigit(_text[_pos]))
			{
				_pos++;
			}
			if (_pos == begin)
			{
				return false;
			}
			long number;
			if (!long.TryParse(_text.Substring(begin, _pos - begin), out number))
			{
				return false;
			}
			value = number > int.MaxValue ? int.MaxValue : (int)number;
			return true;
		}
	}

	#endregion
}
