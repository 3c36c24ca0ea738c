/*
 * Splits a comparison condition into a left expression, an operator and a right expression, then
 * evaluates it against an option value. SkillOptionValue.ParseInt turns both sides into integers,
 * and the function SkillCompareFuncCreator builds for the operator compares them. Parsing happens
 * once, in the constructor; Filtering can run any number of times.
 */
using System;
using System.Text.RegularExpressions;
using Wizard.Battle;

/// <summary>
///変数比較
/// </summary>
public class SkillVariableComareFilter
{
    /// <summary>
    /// テキスト
    /// </summary>
    public string Text { get; protected set; }

    /// <summary>
    /// ルール値
    /// </summary>
    public string Lhs { get; private set; }

    /// <summary>
    /// 変数値
    /// </summary>
    public string Rhs { get; private set; }

    /// <summary>
    /// 比較符号
    /// </summary>
    public string Compare { get; private set; }

    /// <summary>
    /// 条件文から作成する
    /// </summary>
    private readonly Func<int, int, bool> m_compareFunc;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public SkillVariableComareFilter(string text)
    {
        Text = text;

        // The left side must start with balanced {...} groups, optionally joined by + - * / to
        // further braced groups and followed by %digits. The operator is an optional <, > or !,
        // then an optional colon, then an optional =, and the rest of the text is the right side.
        // For "{a}+{b}>=3" this gives Lhs "{a}+{b}", Compare ">=" and Rhs "3".
        var m = Regex.Match(text, "^(?<lhs>((?<open>{)[^{}]*)+((?<-open>})[^{}]*)*(?<-open>})([+\\-\\*/]((?<open>{)[^{}]*)+((?<-open>})[^{}]*)*(?<-open>}))*(%[0-9]+)*)(?<c>[<>!]?:?=?)(?<rhs>.*)");

        // If the text does not match, all three groups are empty strings.
        Lhs = m.Groups["lhs"].ToString();
        Rhs = m.Groups["rhs"].ToString();
        Compare = m.Groups["c"].ToString();

        m_compareFunc = SkillCompareFuncCreator.Create(Compare);
    }

    /// <summary>
    /// フィルタリング
    /// </summary>
    public bool Filtering(SkillOptionValue optionValue)
    {
        // Both sides are parsed again on every call, so their values come from the option value
        // passed in, not from the time of construction.
        int l = optionValue.ParseInt(Lhs);
        int r = optionValue.ParseInt(Rhs);

        return m_compareFunc.Invoke(l, r);
    }
}
