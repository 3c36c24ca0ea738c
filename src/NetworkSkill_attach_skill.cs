using System.Collections.Generic;
using System.Linq;
using Wizard.Battle.View.Vfx;

public class NetworkSkill_attach_skill : Skill_attach_skill
{
    // 引数付きコンストラクタ
    public NetworkSkill_attach_skill(SkillParameter skillPrm, string option) : base(skillPrm, option)
    {
        // The log runs when the skill starts, before the attach takes effect, and only for a
        // normal skill that targets a selected card in the opponent's hand.
        this.OnSkillStart += (skill, targetCards, checkerOption) =>
        {
            // 通常のスキルかつ、対象が相手プレイヤーの手札、かつ、対象カードが選択カードの場合　→　相手の手札の公開ログを行う
            if (IsBattleLog && IsTargetInOpponentHand() && IsTargetSelectedCard)
            {
                SkillCreator.SkillBuildInfo skillInfo = Skill_attach_skill.CreateAttachSkillBuildInfo(option, SkillPrm);
                LoggingOpponentPrivateCard(targetCards, skillInfo);
            }
        };
    }

    /// <summary>
    /// スキル開始時共通処理
    /// </summary>
    public override VfxWithLoading Start(CallParameter parameter)
    {
        // The base start runs first so that _attachSkills is filled before the token draws are
        // searched.
        VfxWithLoading vfxWithLoading = base.Start(parameter);
        // アタッチされるトークンドローを抽出
        System.Collections.Generic.IEnumerable<NetworkSkill_token_draw> tokenDraws =
            _attachSkills.Where(s => s is NetworkSkill_token_draw && s.OptionValue.GetOption(SkillFilterCreator.ContentKeyword.token_draw, string.Empty).Contains(SkillFilterCreator.ContentKeyword.fixed_generic_value_initial.ToString()))
            .Select(s => s as NetworkSkill_token_draw);
        // 抽出したドローが無い場合は処理なし
        if (tokenDraws.Count() == 0)
        {
            return vfxWithLoading;
        }

        // 能力値増減を取得し、選択カードの増減値を取得
        SkillBase generic_value_modifier = SkillPrm.ownerCard.Skills.FirstOrDefault(s => s is Skill_generic_value_modifier);
        // Stops unless the owner has a value modifier whose set option names selected_cards.
        if (generic_value_modifier == null || !generic_value_modifier.OptionValue.GetOption(SkillFilterCreator.ContentKeyword.set, string.Empty).Contains(SkillFilterCreator.ContentKeyword.selected_cards.ToString()))
        {
            return vfxWithLoading;
        }

        // 選択対象がなければ処理なし
        SkillBase targetSelect = SkillPrm.ownerCard.Skills.FirstOrDefault(s => s is Skill_select);
        // Stops unless the owner has a select skill that saves its target, since the token draws
        // read that saved list.
        if (targetSelect == null || !targetSelect.OptionValue.HasInfoByName(SkillFilterCreator.ContentKeyword.save_target))
        {
            return vfxWithLoading;
        }

        // トークン生成時に設定する数値用の選択関連情報を渡してトークンを生成
        // 注意：選択カードが決まっている状態なら選択カードをターゲット先として渡す
        for (int i = 0; i < tokenDraws.Count(); i++)
        {
            // The query is run again on each Count and ElementAt call; every token draw gets the
            // owner's stored target list.
            tokenDraws.ElementAt(i).CreateTokenCardAttachTiming(SkillPrm.ownerCard.SkillApplyInformation.LoadTargetList());
        }

        return vfxWithLoading;
    }
}
