/*
 * Parses a tag-attach script into filters, a select type, a select count, a removal timing and an
 * optional tag, and turns them into receiver information for a given card. The script text is
 * split into words. The first word is the expression list, and its last three entries are read
 * from the end as select type, count and timing. The next three words, when present, describe the
 * tag itself. CreateReceiverInformation evaluates the count against the tag owner's own field and
 * bundles everything together.
 */
namespace Wizard
{
    using System.Collections.Generic;

    /// <summary>
    /// 場に出たときの【タグ付与 】を解析して
    /// エアリザルトタグを作る
    /// </summary>
    public class AIPlayAttachTag : AITriggerAndTargetFiltersTagBase
    {
        /// <summary>
        ///  付与するタグ
        /// </summary>
        public AIPlayTag Tag { get; private set; }

        /// <summary>
        /// タグ選択タイプ。
        /// </summary>
        public AIScriptTokenArgType SelectType { get; private set; }

        /// <summary>
        /// タグ除去タイミング
        /// </summary>
        public AIScriptTokenArgType RemoveTiming { get; private set; }

        /// <summary>
        /// Target指定を飛ばした先頭Tokenインデックス、
        /// オーバーライドしなければ0を返す
        /// </summary>
        protected override int NON_FILTER_FIRST_OFFSET
        {
            get
            {
                // Filter parsing stops before the last three expressions, which are the select
                // type, count and timing.
                return SELECT_TYPE_OFFSET;
            }
        }

        /// <summary>
        /// Offsets count back from the end of _exprList: with five expressions, select type is
        /// index 2, count is index 3 and timing is index 4.
        /// </summary>
        private const int SELECT_TYPE_OFFSET = 3;
        private const int SELECT_COUNT_OFFSET = 2;
        private const int TIMING_OFFSET = 1;
        private AIPolishConvertedExpression _selectCountArg;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="text">解析したい文字列</param>
        public AIPlayAttachTag(string text)
            : base(text)
        {
        }

        protected override void InitExpressions(string text)
        {
            List<string> words = AIPlayTagInitializingUtility.SplitTagText(text);

            // Only the first word is parsed as expressions; the remaining words are the tag
            // description.
            base.InitExpressions(words[0]);

            SelectType = AIPlayTagInitializingUtility.CreateSingleArgType(
                _exprList[_exprList.Count - SELECT_TYPE_OFFSET], LegalSelecyTypes);

            _selectCountArg = _exprList[_exprList.Count - SELECT_COUNT_OFFSET];

            RemoveTiming = AIPlayTagInitializingUtility.CreateSingleArgType(
                _exprList[_exprList.Count - TIMING_OFFSET], null);

            // タグ文字列が無い場合fTagはnullのまま終了
            if (words.Count <= AIPlayTag.TAG_WORDS_LENTGH)
            {
                Tag = null;
                return;
            }
            // tagname, bonustarget, tagvalueを解析する
            Tag = AIPlayTagInitializingUtility.CreateAIPlayTagFromWords(words[1], words[2], words[3]);

            return;
        }

        /// <summary>
        /// カードから付与するタグを作成します
        /// </summary>
        public AIAttachTagReceiverInformation CreateReceiverInformation(AIVirtualCard tagOwner, List<int> playPtn, AISituationInfo sitauation)
        {
            int selectCount = GetSelectCount(tagOwner, playPtn, sitauation);
            var receiverInfo = new AIAttachTagReceiverInformation(TargetFilters, TriggerFilters, Tag, RemoveTiming, SelectType, selectCount);
            return receiverInfo;
        }

        private int GetSelectCount(AIVirtualCard tagOwner, List<int> playPtn, AISituationInfo situation)
        {
            // A null count expression gives 0; otherwise the evaluated float is truncated toward
            // zero by the int cast, so 2.9 becomes 2.
            if (_selectCountArg == null)
            {
                return 0;
            }
            return (int)_selectCountArg.EvalArg(tagOwner, playPtn, tagOwner.SelfField, situation);
        }

        /// <summary>
        /// 合法なTagSelectTypeの生成。
        /// </summary>
        protected override void CreateLegalSelectTypes()
        {
            LegalSelecyTypes = new AIScriptTokenArgType[]
            {
                AIScriptTokenArgType.TARGET_SELECT,
                AIScriptTokenArgType.SECOND_TARGET_SELECT,
                AIScriptTokenArgType.ALL_SELECT,
                AIScriptTokenArgType.RANDOM_SELECT,
                AIScriptTokenArgType.RANDOM_MULTI_SELECT
            };
        }

        protected override List<AIVirtualCard> GetCandidateRange(AIVirtualField field)
        {
            // Candidates come from all referable cards of the field.
            return field.CardListSet.AllReferableCards;
        }
    }
}
