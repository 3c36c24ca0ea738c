/*
 * Describes an attached token-summon skill as one log line per distinct token. After the filter
 * variables are set up, a random or repeat count option returns empty text, and one cost-filter
 * case returns its own line. Otherwise the tokens come from the skill's own card or from the
 * summon option's token ids, grouped by name. Each group is appended with the timing, count, an
 * optional cost note and the condition.
 */
using System.Collections.Generic;
using System.Text;
using System.Linq;
using Wizard.Battle.UI;
using Wizard;

public class BattleLogTextBuilderAttachSummonToken : BattleLogTextBuilderAttachSkill
{
    /// <summary>
    /// Groups token ids by card name in first-seen order; for example, ids naming A, A, B give A
    /// counted 2, then B counted 1. Each group's piece word follows whether the first card seen
    /// with that name has the NORMAL chara type.
    /// </summary>
    private List<SummonTokenLogInfo> CreateSummonDicByTokenIDs(IEnumerable<int> tokenIds)
    {
        List<SummonTokenLogInfo> summonDic = new List<SummonTokenLogInfo>();

        var cardName = "";
        var cardMaster = CardMaster.GetInstanceForBattle();

        foreach (var tokenId in tokenIds)
        {
            var param = cardMaster.GetCardParameterFromId(tokenId);
            cardName = param.CardName;
            var tokenInfo = summonDic.FirstOrDefault(c => c.CardName == cardName);
            if (tokenInfo == null)
            {
                tokenInfo = new SummonTokenLogInfo(cardName, param.CharType == CardBasePrm.CharaType.NORMAL);
                summonDic.Add(tokenInfo);
            }

            tokenInfo.IncrementCount();
        }
        return summonDic;
    }

    /// <summary>
    /// Builds a single entry for the skill's own card: a fixed name text, the unit piece word and a
    /// count of 1.
    /// </summary>
    private List<SummonTokenLogInfo> CreateSummonDicBySelf()
    {
        var summonDic = new List<SummonTokenLogInfo>();
        var tokenInfo = new SummonTokenLogInfo(SystemText.Get("BattleLog_0095"), true);
        tokenInfo.IncrementCount();
        summonDic.Add(tokenInfo);
        return summonDic;
    }

    public override string BuildTextAttachSkill(SkillBase attachedSkill, bool isBuffText, bool isNow)
    {
        // This runs before any option is read, so the reads below happen after the filter
        // variables are set up for the owner card and its two players.
        attachedSkill.OptionValue.SetupFilterVariable(new BattlePlayerReadOnlyInfoPair(attachedSkill.SkillPrm.ownerCard.SelfBattlePlayer, attachedSkill.SkillPrm.ownerCard.OpponentBattlePlayer),
                                                      null, attachedSkill.SkillPrm.ownerCard, false, attachedSkill, null);
        int randomCount = attachedSkill.OptionValue.GetInt(SkillFilterCreator.ContentKeyword.random_count, -1);
        // Keeps the raw repeat_count text for the variable-value check below; repeatCount reads
        // the same key as an int for the early exit.
        string changeCount = attachedSkill.OptionValue.GetOption(SkillFilterCreator.ContentKeyword.repeat_count, "_OPT_NULL_");
        int repeatCount = attachedSkill.OptionValue.GetInt(SkillFilterCreator.ContentKeyword.repeat_count, -1);
        // 特定のオプションが付与されている場合は空文字を返す
        if (randomCount != -1 || repeatCount != -1)
        {
            return "";
        }

        string _timing = _GetSkillTiming(attachedSkill, isBuffText);
        string _condition = _GetSkillCondition(attachedSkill, isBuffText);

        // 生成数
        string count = attachedSkill.OptionValue.GetOption(SkillFilterCreator.ContentKeyword.summon_token, "_OPT_NULL_");
        List<SummonTokenLogInfo> summonDic = null;

        // The special line is used only when a cost filter's option text is exactly "<:=" and the
        // target filter is the destroyed-card list; it shows the filter's parameter text.
        var costFilter = attachedSkill.ApplyCardFilterList.FirstOrDefault(f => f is SkillParameterCostFilter) as SkillParameterCostFilter;

        // コストをセットする場合の表記の例外処理（パナケイア）
        if (costFilter != null && costFilter.GetParameterOptionText() == "<:=" && attachedSkill.ApplyingTargetFilter is SkillTargetDestroyedCardListFilter)
        {
            return SystemText.Get("BattleLog_0184", _timing, costFilter.GetParameterText());
        }

        // Targeting the skill's own card takes precedence over the summon option.
        if (attachedSkill.ApplyingTargetFilter is SkillTargetSelfFilter)
        {
            // 自分用トークン生成の場合
            summonDic = CreateSummonDicBySelf();
        }
        else if ("_OPT_NULL_" != count)
        {
            // 相手のトークン生成スキルは自分に付与するスキルの場合
            summonDic = CreateSummonDicByTokenIDs(SkillOptionValue.ParseOptionTokenID(count));
        }

        StringBuilder sb = new StringBuilder();

        // A variable repeat count replaces every per-token number with fixed wording, and with
        // buff text it also adds a cost note.
        bool vari = SkillOptionValue.IsContainVariableValue(changeCount);

        // コスト変更の文字列用
        string bufCostModifier = "";
        if (vari && isBuffText)
        {
            string bufCostSetter = "";
            // When the count text contains the base_cost keyword, an extra setter phrase is added
            // to that cost note.
            if (changeCount.Contains(SkillFilterCreator.ContentKeyword.base_cost.ToString()))
            {
                bufCostSetter = SystemText.Get("BattleLog_0139");
            }
            bufCostModifier = SystemText.Get("BattleLog_0170", bufCostSetter);
        }

        foreach (SummonTokenLogInfo tokenInfo in summonDic)
        {
            var tokenCount = vari ? SystemText.Get("BattleLog_0152") : tokenInfo.Count.ToString();

            // Every group reuses the same timing, cost note and condition; only the name, count
            // and piece word differ.
            sb.Append(SystemText.Get("BattleLog_0058", _timing, tokenInfo.CardName, tokenCount, bufCostModifier, _condition, tokenInfo.Piece));
        }

        return sb.ToString();
    }

    /// <summary>
    /// Holds the per-name tally for the summon log. The count starts at 0 and rises once per
    /// matching token, and the piece word is resolved once in the constructor.
    /// </summary>
    public class SummonTokenLogInfo
    {
        public int Count { get; private set; }
        public string CardName { get; private set; }
        public string Piece { get; private set; }
        
        public void IncrementCount()
        {
            Count = Count + 1;
        }

        public SummonTokenLogInfo(string cardName, bool isUnit)
        {
            this.CardName = cardName;
            this.Piece = SystemText.Get(isUnit ? "BattleLog_0211" : "BattleLog_0212");
        }
    }
}
