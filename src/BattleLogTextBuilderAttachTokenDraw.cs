/*
 * Describes an attached token-draw skill as one log line per distinct token name. A random or
 * repeat count option returns empty text. Otherwise the tokens come from the skill's own card,
 * counted once, or from the token ids in the token_draw option. Each name and count is then
 * appended with the shared timing and condition.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Wizard;
using Wizard.Battle.UI;

public class BattleLogTextBuilderAttachTokenDraw : BattleLogTextBuilderAttachSkill
{
    /// <summary>
    /// Tallies ids by card name, so same-named ids merge; for example, ids naming A, A, B give A=2
    /// and B=1.
    /// </summary>
    private Dictionary<string, int> CreateTokenDrawDicByTokenIDs(IEnumerable<int> tokenIds)
    {
        var tokenDrawDic = new Dictionary<string, int>();
        string cardName = "";
        foreach (var tokenId in tokenIds)
        {
            cardName = CardMaster.GetInstanceForBattle().GetCardParameterFromId(tokenId).CardName;
            if (!tokenDrawDic.ContainsKey(cardName))
            {
                tokenDrawDic.Add(cardName, 0);
            }
            tokenDrawDic[cardName]++;
        }
        return tokenDrawDic;
    }

    private Dictionary<string, int> CreateSummonDicBySelf()
    {
        return new Dictionary<string, int> { { SystemText.Get("BattleLog_0095"), 1 } };
    }

    public override string BuildTextAttachSkill(SkillBase attachedSkill, bool isBuffText, bool isNow)
    {
        // -1 marks an absent option; if either option is present, this description is empty.
        int randomCount = attachedSkill.OptionValue.GetInt(SkillFilterCreator.ContentKeyword.random_count, -1);
        int repeatCount = attachedSkill.OptionValue.GetInt(SkillFilterCreator.ContentKeyword.repeat_count, -1);
        // 特定のオプションが付与されている場合は空文字を返す
        if (randomCount != -1 || repeatCount != -1)
        {
            return "";
        }

        string _timing = _GetSkillTiming(attachedSkill, isBuffText);
        string _condition = _GetSkillCondition(attachedSkill, isBuffText);

        // カードドロー
        string tokenDraw = attachedSkill.OptionValue.GetOption(SkillFilterCreator.ContentKeyword.token_draw, "_OPT_NULL_");
        Dictionary<string,int> tokenDic = null;
        // Targeting the skill's own card takes precedence over the token_draw option.
        if (attachedSkill.ApplyingTargetFilter is SkillTargetSelfFilter)
        {
            // 自分用トークン生成の場合
            tokenDic = CreateSummonDicBySelf();
        }
        else if ("_OPT_NULL_" != tokenDraw)
        {
            // 相手のトークン生成スキルは自分に付与するスキルの場合
            tokenDic = CreateTokenDrawDicByTokenIDs(SkillOptionValue.ParseOptionTokenID(tokenDraw));
        }

        StringBuilder draw = new StringBuilder();

        foreach (var kv in tokenDic)
        {
            // Every entry shares the same timing and condition text; only the token name and its
            // count change.
            draw.Append(SystemText.Get("BattleLog_0107", _timing, kv.Key, kv.Value.ToString(), _condition));
        }

        return draw.ToString();
    }
}
