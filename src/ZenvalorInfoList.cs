/*
 * Fills an NGUI table with keyword rows, each with a description. Keywords come from alternating
 * keyword and description entries. Each keyword is looked up first in the master battle keyword
 * dictionary and then through the title and description pairs of a system text dictionary. The
 * supplied descriptions are used only when no lookup succeeds. A master description with card tags
 * is rebuilt from card stats and skill text, with the keyword markup in that text converted. One
 * frame after rows are added, the table is laid out, scrolled to the top and the finish action is
 * called.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 共通スクロールリストにテキストを表示させるためのFor Zenvalor用クラス
/// </summary>
using System.Linq;
using System.Text.RegularExpressions;
using Wizard;

public class ZenvalorInfoList : MonoBehaviour
{
    /// <summary>
    /// Index into each row's labels: label 0 shows the keyword and label 1 the description.
    /// </summary>
    const int LABEL_KEYWORD = 0;
    const int LABEL_DESC = 1;

    /// <summary>
    /// スクロールビュー
    /// </summary>
    [SerializeField]
    private UIScrollView ScrollView;

    /// <summary>
    /// 説明表示用テンプレート
    /// </summary>
    [SerializeField]
    private NguiObjs Info;

    /// <summary>
    /// Parent of all rows; repositioned one frame after rows are added.
    /// </summary>
    [SerializeField]
    private UITable _table;

    /// <summary>
    /// テーブル更新終了時のアクション
    /// </summary>
    private Action ResetTableFinishAction = null;

    /// <summary>
    /// 説明文リスト
    /// </summary>
    IList<NguiObjs> InfoList = new List<NguiObjs>();

    /// <summary>
    /// 情報を設定する
    /// </summary>
    /// <param name="keywords">見出し情報配列</param>
    /// <param name="currentWords">再生情報配列</param>
    public void SetInfos(IList<string> keywords, IList<string> currentWords)
    {
        // Set once any entry gets a description from a dictionary; from then on only converted
        // entries are shown.
        bool isConvert = false;//キーズワードと説明文の入れ変え判定

        // Keywords and descriptions alternate in currentWords, so the loop steps by two and reads
        // only keywords here.
        for (var i = 0; i < currentWords.Count; i += 2)
        {//変換可能の場合
            string desc;
            string keywordTitle;
            if (GetKeywordData(currentWords[i], out keywordTitle, out desc))
            {
                // A keyword found in the master dictionary with an empty description adds no row
                // and isn't tried in the other dictionary.
                if (!string.IsNullOrEmpty(desc))
                {
                    isConvert = true;
                    AddKeywordInfo(currentWords[i], desc, LabelDefine.TEXT_COLOR_KEYWORD);
                }
            }
            else
            {//NTキーズワード辞書を参考にし 、変換できる場合は表示する
                string text = "";
                var Ntkeyworddic = Wizard.Data.SystemText.GetNtKeyWordDic();
                // Searches for a title entry whose text equals the keyword, then derives its
                // description key; e.g. Nt_Battle_keyword_Title_12 becomes Nt_Battle_keyword_12. A
                // title without a description entry lets the search continue.
                foreach (var it in Ntkeyworddic.Keys)
                {
                    if (currentWords[i] == Ntkeyworddic[it])
                    {
                        string tempkey = it.Replace("Nt_Battle_keyword_Title_", "Nt_Battle_keyword_");
                        if (Ntkeyworddic.ContainsKey(tempkey))
                        {
                            text = Ntkeyworddic[tempkey];
                            text = text.Trim();
                            break;
                        }
                    }
                }
                if (!string.IsNullOrEmpty(text))
                {
                    isConvert = true;
                    AddKeywordInfo(currentWords[i], text, LabelDefine.TEXT_COLOR_KEYWORD);
                }

            }
        }
        // The supplied pairs are shown as given only when nothing was converted; this reads i + 1,
        // so currentWords must have an even count.
        if (!isConvert)
        {//変換不可能の場合
            for (var i = 0; i < currentWords.Count; i += 2)
            {
                AddKeywordInfo(currentWords[i], currentWords[i + 1], LabelDefine.TEXT_COLOR_KEYWORD);
            }
        }

        // Layout runs in a coroutine one frame later, so this component must be active to start
        // it.
        StartCoroutine(RepositionTable());
    }

    private System.Collections.IEnumerator RepositionTable()
    {
        //説明文が更新できる様になるまで待つ
        yield return null;

        //テーブルの再配置
        _table.Reposition();

        //スクロールビューのバーを最上部に合わせる
        ScrollView.verticalScrollBar.value = 0;

        //強制的にテーブルの上部に移動
        ScrollView.ResetPosition();

        ///テーブル更新終了通知
        if (ResetTableFinishAction != null)
        {
            // Called after layout, so the action sees final row positions and scroll state.
            ResetTableFinishAction();
        }
    }

    /// <summary>
    /// Two markup forms mark keywords in skill text: underlined colored text and bold text. The
    /// lazy KEYWORD group captures the shortest inner text.
    /// </summary>
    private static readonly string[] KEYWORD_PATTERNS = new string[]{
        @"\[u\]\[ffcd45\](?<KEYWORD>.*?)\[-\]\[/u\]",
        @"\[b\](?<KEYWORD>.*?)\[/b\]"
    };
    const string KEYWORD = "KEYWORD";//キーワード

    /// <summary>
    /// 説明情報を追加する
    /// </summary>
    /// <param name="keyword">単語</param>
    /// <param name="desc">説明文</param>
    /// <param name="keywordColor">カラー</param>
    public void AddKeywordInfo(string keyword, string desc, Color32 keywordColor)
    {
        // Clones the template; the clone is activated below, so the template itself may stay
        // hidden.
        var item = Instantiate(Info);

        // 参照UITabelに変更
        item.transform.parent = _table.transform;

        //keyword
        item.labels[LABEL_KEYWORD].text = keyword;
        item.labels[LABEL_KEYWORD].color = keywordColor;


        //desc
        item.labels[LABEL_DESC].text = Global.GetConvertWrapText(item.labels[LABEL_DESC], desc);

        item.transform.localScale = new Vector3(1, 1, 1);
        // Rows are named by insertion order (0, 1, 2 …) because the count is read before this row
        // joins InfoList.
        item.gameObject.name = InfoList.Count.ToString();
        item.gameObject.SetActive(true);
        // Re-resolves the anchors of every child widget so they follow the new parent and text.
        item.gameObject.GetComponentsInChildren<UIRect>().ToList().ForEach(r => r.ResetAndUpdateAnchors());

        InfoList.Add(item);
    }

    /// <summary>
    /// 共通スクロールリストのスクロールビューのサイズに合わせて
    /// スクロールビューの高さを設定する
    /// </summary>
    /// <param name="dia"></param>
    public void SetScrollView(DialogBase dia)
    {
        // Anchors the panel inside the dialog: the top sits 10 units below the title's bottom edge
        // and the other sides 25 units inside the window sprite.
        var panel = ScrollView.GetComponent<UIPanel>();
        var CommonScrollBack = dia.WindowSprite.gameObject;

        var title = dia.titleLine.gameObject;
        panel.topAnchor.target = title.transform;

        panel.topAnchor.relative = 0f;
        panel.topAnchor.absolute = -10;

        panel.bottomAnchor.target = CommonScrollBack.transform;
        panel.bottomAnchor.relative = 0f;
        panel.bottomAnchor.absolute = 25;

        panel.leftAnchor.target = CommonScrollBack.transform;
        panel.leftAnchor.relative = 0f;
        panel.leftAnchor.absolute = 25;

        panel.rightAnchor.target = CommonScrollBack.transform;
        panel.rightAnchor.relative = 1f;
        panel.rightAnchor.absolute = -25;

        // Lets drags on the window background scroll this view; the window sprite must carry a
        // UIDragScrollView.
        CommonScrollBack.GetComponent<UIDragScrollView>().scrollView = ScrollView;

        panel.UpdateAnchors();
    }
    /// <summary>
    /// 説明文リスト取得
    /// </summary>
    /// <returns></returns>
    public IList<NguiObjs> GetNtInfoList()
    {
        // Returns the live list, so callers see rows added later.
        return InfoList;
    }
    /// <summary>
    /// テーブル更新終了時のアクションを設定
    /// </summary>
    /// <param name="inAction">更新終了時に処理するアクション</param>
    public void SetResetTableFinishAction(Action inAction)
    {
        ResetTableFinishAction = inAction;
    }

    public List<string> GetKeyWordNameList()
    {
        // Keywords in row order, as shown in label 0.
        List<string> ret = new List<string>(InfoList.Count);
        for (int i = 0; i<InfoList.Count; i++)
        {
            ret.Add(InfoList[i].labels[LABEL_KEYWORD].text);
        }
        return ret;
    }

    public float GetScrollViewSizeY()
    {
        // Height of the panel's visible area, not of its content.
        return ScrollView.GetComponent<UIPanel>().GetViewSize().y;
    }

    public void SetKeyWordFocus(float inScrollBarValue)
    {
        ScrollView.verticalScrollBar.value = inScrollBarValue;
    }
    /// <summary>
    /// 名称的关键词
    /// </summary>
    /// <param name="skill"></param>
    /// <param name="keywordTitle"></param>
    /// <param name="skillinfo"></param>
    /// <returns></returns>
    private bool GetKeywordData(string skill, out string keywordTitle, out string skillinfo)
    {
        keywordTitle = string.Empty;
        skillinfo = string.Empty;
        // The exact key is tested first. The lookup below then takes the first key equal to it
        // ignoring case, which can be a different-cased key that comes earlier.
        if (Wizard.Data.Master.BattleKeyWordDic.ContainsKey(skill))
        {
            string skillToLower = skill.ToLower();
            var data = Wizard.Data.Master.BattleKeyWordDic.First(d => d.Key.ToLower() == skillToLower);
            keywordTitle = data.Key;
            skillinfo = data.Value;

            // When the description names cards with card tags, it is replaced entirely by
            // generated card text.
            var cardIds = GetCardIdsInDesc(skillinfo);
            if (cardIds.Count > 0)
            {
                skillinfo = string.Empty;
                for (int i = 0; i < cardIds.Count; i++)
                {
                    var cardParam = Wizard.CardMaster.GetInstance(Wizard.CardMaster.CardMasterId.Default).GetCardParameterFromId(cardIds[i]);

                    // Every card after the first is preceded by a heading line with its name.
                    if (i > 0)
                    {
                        skillinfo += "\n";
                        skillinfo += Data.SystemText.Get("Card_0198_BattleKeyWord_01", new[] { cardParam.CardName });
                        skillinfo += "\n";
                    }
                    skillinfo += GetCardDescText(cardParam);
                }
            }

            // Trim drops the trailing newline that GetCardDescText leaves.
            skillinfo = skillinfo.Trim();

            return true;
        }

        return false;
    }
    /// <summary>
    /// 获取卡牌数据ID
    /// </summary>
    /// <param name="desc"></param>
    /// <returns></returns>
    private static List<int> GetCardIdsInDesc(string desc)
    {
        var key = KEYWORD;
        string optionRegexp = @"\[card\](?<" + key + @">.*?)\[/card\]";
        var ret = new List<int>();
        foreach (Match m in Regex.Matches(desc, optionRegexp))
        {
            // int.Parse throws if a tag holds non-numeric text. Repeated ids are kept once in
            // first-seen order; e.g. tags 100, 7, 100 give [100, 7].
            var cardId = int.Parse(m.Groups[key].Value);
            if (!ret.Contains(cardId))
            {
                ret.Add(cardId);
            }
        }

        return ret;
    }
    /// <summary>
    /// 获取卡牌描述文
    /// </summary>
    /// <param name="param"></param>
    /// <returns></returns>
    private string GetCardDescText(Wizard.CardParameter param)
    {
        string text = string.Empty;
        string clan = GameMgr.GetIns().GetDataMgr().GetClanNameByKey((int)param.Clan);
        string charaType = CardBasePrm.GetCardTypeName(param.CharType);

        // Tribe ALL uses the heading text without a tribe name.
        if (param.TribeName == "ALL")
        {
            text = Data.SystemText.Get("Card_0199_BattleKeyWord_02", new[] { param.Cost.ToString(), clan, charaType }) + "\n";
        }
        else
        {
            text = Data.SystemText.Get("Card_0200_BattleKeyWord_03", new[] { param.Cost.ToString(), clan, param.TribeName, charaType }) + "\n";
        }

        // NORMAL and EVOLUTION cards get base stats, base skill, a divider line, evolved stats and
        // evolved skill. Other types get only their skill line, even when it is empty.
        if (param.CharType == CardBasePrm.CharaType.NORMAL
            || param.CharType == CardBasePrm.CharaType.EVOLUTION)
        {
            text += Data.SystemText.Get("Card_0201_BattleKeyWord_04", new[] { param.Atk.ToString(), param.Life.ToString() }) + "\n";
            if (param.ConvertedSkillDescription != string.Empty)
            {
                text += ConvertKeywordsInText(param.ConvertedSkillDescription) + "\n";
            }
            text += Data.SystemText.Get("Card_0202_BattleKeyWord_05") + "\n";
            text += Data.SystemText.Get("Card_0201_BattleKeyWord_04", new[] { param.EvoAtk.ToString(), param.EvoLife.ToString() }) + "\n";

            if (param.ConvertedEvoSkillDescription != string.Empty)
            {
                text += ConvertKeywordsInText(param.ConvertedEvoSkillDescription) + "\n";
            }
        }
        else
        {
            text += ConvertKeywordsInText(param.ConvertedSkillDescription) + "\n";
        }

        return text;
    }

    /// <summary>
    /// 把说明文本中的关键词转换为按钮跳转
    /// </summary>
    /// <param name="skilldisc"></param>
    /// <returns></returns>
    private string ConvertKeywordsInText(string skilldisc)
    {
        // Keyword text is looked up by position in the dictionary's values.
        var list = Wizard.Data.Master.BattleKeyWordDic.Values.ToList();
        var convertKey = new List<string>();
        var convertedKey = new List<string>();
        for(int i = 0; i < KEYWORD_PATTERNS.Length; i ++)
        {
            foreach (Match m in Regex.Matches(skilldisc, KEYWORD_PATTERNS[i]))
            {
                // The escaped full match is both the replacement pattern and the dedup key, so
                // repeated markup is converted once and replaced everywhere.
                var regex = Regex.Escape(m.Value);
                if (!convertKey.Contains(regex))
                {
                    var key = m.Groups[KEYWORD].Value;
                    // The keyword's position gives its numbered key; e.g. index 4 becomes
                    // Battle_keyword_0005. This relies on the value order matching that numbering.
                    int index = list.IndexOf(key);
                    if (index >= 0)
                    {
                        var keywordData = Data.Master.BattleKeyWordDic["Battle_keyword_" + string.Format("{0:D4}", index + 1)];
                        var cardIds = GetCardIdsInDesc(keywordData);
                        convertKey.Add(regex);
                        // Keywords whose own description names cards get a marked form of the
                        // name; others become plain text.
                        if (cardIds.Count > 0)
                        {
                            convertedKey.Add(Data.SystemText.Get("Card_0203_BattleKeyWord_06", new[] { key }));
                        }
                        else
                        {
                            convertedKey.Add(key);
                        }
                    }
                }
            }
        }

        // convertKey and convertedKey are filled in step, so index i pairs each pattern with its
        // replacement.
        for (int i = 0; i < convertKey.Count; i++)
        {
            skilldisc = Regex.Replace(skilldisc, convertKey[i], convertedKey[i]);
        }
        // Any remaining BBCode is stripped from the result.
        return Global.ConvertToWithoutBBCode(skilldisc);
    }
}
