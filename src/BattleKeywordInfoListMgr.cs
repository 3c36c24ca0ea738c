using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Wizard;

/// <summary>
/// The list of keyword explanations of the battle's keyword panel: each keyword a card's text
/// marks, with what it means. A keyword that names cards ("[card]id[/card]") is explained by
/// those cards' own texts.
/// </summary>
public class BattleKeywordInfoListMgr : MonoBehaviour
{
    private const int LABEL_KEYWORD = 0;
    private const int LABEL_DESC = 1;
    private const string KEYWORD = "KEYWORD";

    /// <summary>How a card text marks a keyword: underlined in the keyword colour, or in bold.</summary>
    private static readonly string[] KEYWORD_PATTERNS = new string[]
    {
        @"\[u\]\[ffcd45\](?<KEYWORD>.*?)\[-\]\[/u\]",
        @"\[b\](?<KEYWORD>.*?)\[/b\]",
    };

    [SerializeField]
    public UIScrollView ScrollView;

    /// <summary>The template of one keyword's entry (a keyword label and an explanation label).</summary>
    [SerializeField]
    private NguiObjs Info;

    [SerializeField]
    private UITable _table;

    private Action _resetTableFinishAction;
    private readonly IList<NguiObjs> _infoList = new List<NguiObjs>();

    /// <summary>The keywords a text marks, each once, in the order they first appear.</summary>
    public static List<string> GetKeywords(string desc)
    {
        var ret = new List<string>();
        if (string.IsNullOrEmpty(desc))
        {
            return ret;
        }
        var found = new List<KeyValuePair<int, string>>();
        foreach (var pattern in KEYWORD_PATTERNS)
        {
            foreach (Match m in Regex.Matches(desc, pattern))
            {
                found.Add(new KeyValuePair<int, string>(m.Index, m.Groups[KEYWORD].Value));
            }
        }
        foreach (var pair in found.OrderBy(p => p.Key))
        {
            string keyword = Data.Master.BattleKeywordReplaceDic != null && Data.Master.BattleKeywordReplaceDic.ContainsKey(pair.Value)
                ? Data.Master.BattleKeywordReplaceDic[pair.Value]
                : pair.Value;
            if (!ret.Contains(keyword))
            {
                ret.Add(keyword);
            }
        }
        return ret;
    }

    /// <summary>The keywords of a card's text and of its evolved text.</summary>
    public static List<string> GetKeywords(CardParameter cardParameter)
    {
        var ret = GetKeywords(cardParameter.ConvertedSkillDescription);
        foreach (var keyword in GetKeywords(cardParameter.ConvertedEvoSkillDescription))
        {
            if (!ret.Contains(keyword))
            {
                ret.Add(keyword);
            }
        }
        return ret;
    }

    /// <summary>The keywords of the game's own keyword list (the NT keywords) a text names.</summary>
    public static List<string> NTGetKeywords(string desc)
    {
        var ret = new List<string>();
        if (string.IsNullOrEmpty(desc))
        {
            return ret;
        }
        foreach (var keyword in GetKeywords(desc))
        {
            if (Data.SystemText.GetNtKeyWordDic().Values.Contains(keyword) && !ret.Contains(keyword))
            {
                ret.Add(keyword);
            }
        }
        return ret;
    }

    /// <summary>The ids of the cards a keyword's explanation names, each once.</summary>
    public static List<int> GetCardIdsInDesc(string desc)
    {
        var ret = new List<int>();
        if (string.IsNullOrEmpty(desc))
        {
            return ret;
        }
        foreach (Match m in Regex.Matches(desc, @"\[card\](?<" + KEYWORD + @">.*?)\[/card\]"))
        {
            int cardId;
            if (int.TryParse(m.Groups[KEYWORD].Value, out cardId) && !ret.Contains(cardId))
            {
                ret.Add(cardId);
            }
        }
        return ret;
    }

    /// <summary>Fills the list with an entry for each keyword that has an explanation.</summary>
    public void SetKeywordInfos(List<string> keywords, CardMaster.CardMasterId cardMasterId)
    {
        foreach (var keyword in keywords)
        {
            string desc;
            if (!Data.Master.BattleKeyWordDic.TryGetValue(keyword, out desc))
            {
                continue;
            }
            var cardIds = GetCardIdsInDesc(desc);
            if (cardIds.Count > 0)
            {
                var master = CardMaster.GetInstance(cardMasterId);
                desc = string.Join("\n", cardIds.Select(id => master.GetCardParameterFromId(id)).Where(p => p != null)
                    .Select(p => p.CardName + "\n" + Global.ConvertToWithoutBBCode(p.ConvertedSkillDescription)));
            }
            AddKeywordInfo(keyword, desc.Trim(), LabelDefine.TEXT_COLOR_KEYWORD);
        }
        StartCoroutine(RepositionTable());
    }

    private void AddKeywordInfo(string keyword, string desc, Color32 keywordColor)
    {
        var item = Instantiate(Info);
        item.transform.parent = _table.transform;
        item.labels[LABEL_KEYWORD].text = keyword;
        item.labels[LABEL_KEYWORD].color = keywordColor;
        item.labels[LABEL_DESC].text = Global.GetConvertWrapText(item.labels[LABEL_DESC], desc);
        item.transform.localScale = Vector3.one;
        item.gameObject.name = _infoList.Count.ToString();
        item.gameObject.SetActive(true);
        _infoList.Add(item);
    }

    private System.Collections.IEnumerator RepositionTable()
    {
        // The labels take their size a frame after their text is set.
        yield return null;
        _table.Reposition();
        ScrollView.verticalScrollBar.value = 0;
        ScrollView.ResetPosition();
        if (_resetTableFinishAction != null)
        {
            _resetTableFinishAction();
        }
    }

    /// <summary>Fits the list's scroll view into the dialog it is shown in.</summary>
    public void SetScrollView(DialogBase dia)
    {
        var panel = ScrollView.GetComponent<UIPanel>();
        var back = dia.WindowSprite.gameObject;
        panel.topAnchor.target = dia.titleLine.gameObject.transform;
        panel.topAnchor.relative = 0f;
        panel.topAnchor.absolute = -10;
        panel.bottomAnchor.target = back.transform;
        panel.bottomAnchor.relative = 0f;
        panel.bottomAnchor.absolute = 25;
        panel.leftAnchor.target = back.transform;
        panel.leftAnchor.relative = 0f;
        panel.leftAnchor.absolute = 25;
        panel.rightAnchor.target = back.transform;
        panel.rightAnchor.relative = 1f;
        panel.rightAnchor.absolute = -25;
        back.GetComponent<UIDragScrollView>().scrollView = ScrollView;
        panel.UpdateAnchors();
    }

    public IList<NguiObjs> GetSkillInfoList()
    {
        return _infoList;
    }

    public void SetResetTableFinishAction(Action inAction)
    {
        _resetTableFinishAction = inAction;
    }

    public List<string> GetKeyWordNameList()
    {
        return _infoList.Select(i => i.labels[LABEL_KEYWORD].text).ToList();
    }

    public float GetScrollViewSizeY()
    {
        return ScrollView.GetComponent<UIPanel>().GetViewSize().y;
    }

    public void SetKeyWordFocus(float inScrollBarValue)
    {
        ScrollView.verticalScrollBar.value = inScrollBarValue;
    }
}
