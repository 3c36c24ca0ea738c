/*
 * Maps each step of the two-pick room flow to the API type for the active game mode. The steps are
 * matching, finish, deck reset, starting deck creation, class select and card set select. Five
 * static tables each hold one API type per step, for the normal, multi, Backdraft, Cube and Chaos
 * variants. GetApiType picks one table from the format and battle rule, then looks up the
 * requested step in it.
 */
using System.Collections.Generic;
using Wizard.RoomMatch;

namespace Wizard {

    /// <summary>
    /// 2Pick API系列のものをゲームモードバリエーション追加に対応させるためのユーティリティクラス
    /// </summary>
    public static class RoomTwoPickApiVariation {

        /// <summary> APIのバリエーション </summary>
        public enum VariationType {
            /// <summary>
            /// Each value needs an entry in all five tables, because GetApiType indexes the chosen
            /// table with no fallback.
            /// </summary>
            DoMatching,
            Finish,
            ResetDeck,
            BeginCreateDeck,
            SelectClass,
            SelectCardSet,
        }

        /// <summary>
        /// 通常 2Pick のトランザクション
        /// </summary>
        static readonly Dictionary<VariationType, ApiType.Type> NormalApiTypes = new Dictionary<VariationType, ApiType.Type>() {
            { VariationType.DoMatching,       ApiType.Type.OpenRoomBattle2PickBattleDoMatching },
            { VariationType.Finish,           ApiType.Type.OpenRoom2PickMatchFinish },
            { VariationType.ResetDeck,        ApiType.Type.OpenRoom2PickBattleDeckReset },
            { VariationType.BeginCreateDeck,  ApiType.Type.OpenRoom2PickBattleBeginCreateDeck },
            { VariationType.SelectClass,      ApiType.Type.OpenRoom2PickBattleSelectClass },
            { VariationType.SelectCardSet,    ApiType.Type.OpenRoom2PickBattleSelectCard },
        };

        /// <summary>
        /// マルチからの 2Pick のトランザクション
        /// </summary>
        static readonly Dictionary<VariationType, ApiType.Type> MultiApiTypes = new Dictionary<VariationType, ApiType.Type>() {
            { VariationType.DoMatching,       ApiType.Type.OpenRoomBattle2PickMultiBattleDoMatching },
            { VariationType.Finish,           ApiType.Type.OpenRoom2PickMultiBattleMatchFinish },
            { VariationType.ResetDeck,        ApiType.Type.OpenRoom2PickMultiBattleDeckReset },
            { VariationType.BeginCreateDeck,  ApiType.Type.OpenRoom2PickMultiBattleBeginCreateDeck },
            { VariationType.SelectClass,      ApiType.Type.OpenRoom2PickMultiBattleSelectClass },
            { VariationType.SelectCardSet,    ApiType.Type.OpenRoom2PickMultiBattleSelectCard },
        };

        /// <summary>
        /// Backdraft 2Pick のトランザクション
        /// </summary>
        static readonly Dictionary<VariationType, ApiType.Type> BackdraftApiTypes = new Dictionary<VariationType, ApiType.Type>() {
            { VariationType.DoMatching,       ApiType.Type.OpenRoomBattle2PickDraftBattleDoMatching },
            { VariationType.Finish,           ApiType.Type.OpenRoom2PickDraftMatchFinish },
            { VariationType.ResetDeck,        ApiType.Type.OpenRoom2PickDraftBattleDeckReset },
            { VariationType.BeginCreateDeck,  ApiType.Type.OpenRoom2PickDraftBattleBeginCreateDeck },
            { VariationType.SelectClass,      ApiType.Type.OpenRoom2PickDraftBattleSelectClass },
            { VariationType.SelectCardSet,    ApiType.Type.OpenRoom2PickDraftBattleSelectCard},
        };

        /// <summary>
        /// CubeDraft 2Pick のトランザクション
        /// </summary>
        private static readonly Dictionary<VariationType, ApiType.Type> CubeApiTypes = new Dictionary<VariationType, ApiType.Type>() {
            { VariationType.DoMatching,        ApiType.Type.OpenRoom2PickCubeBattleDoMatching },
            { VariationType.Finish,            ApiType.Type.OpenRoom2PickCubeBattleFinish },
            { VariationType.ResetDeck,         ApiType.Type.OpenRoom2PickCubeBattleResetDeck },
            { VariationType.BeginCreateDeck,   ApiType.Type.OpenRoom2PickCubeBattleBeginCreateDeck },
            { VariationType.SelectClass,       ApiType.Type.OpenRoom2PickCubeBattleSelectClass },
            { VariationType.SelectCardSet,     ApiType.Type.OpenRoom2PickCubeBattleSelectCardSet },
        };

        /// <summary>
        /// キメラ 2Pick のトランザクション
        /// </summary>
        private static readonly Dictionary<VariationType, ApiType.Type> ChaosApiTypes = new Dictionary<VariationType, ApiType.Type>() {
            { VariationType.DoMatching,        ApiType.Type.OpenRoom2PickChaosBattleDoMatching },
            { VariationType.Finish,            ApiType.Type.OpenRoom2PickChaosBattleFinish },
            { VariationType.ResetDeck,         ApiType.Type.OpenRoom2PickChaosBattleResetDeck },
            { VariationType.BeginCreateDeck,   ApiType.Type.OpenRoom2PickChaosBattleBeginCreateDeck },
            { VariationType.SelectClass,       ApiType.Type.OpenRoom2PickChaosBattleSelectClass },
            { VariationType.SelectCardSet,     ApiType.Type.OpenRoom2PickChaosBattleSelectCardSet },
        };

        /// <summary>
        /// Returns the API type for one step. The format is checked before the rule, so Backdraft,
        /// Cube or Chaos wins even under a Bo3 or Bo5 rule. For example, Cube with Bo5 and
        /// ResetDeck gives OpenRoom2PickCubeBattleResetDeck.
        /// </summary>
        public static ApiType.Type GetApiType(
            TwoPickFormat twoPickFormat,
            RoomConnectController.BattleRule rule,
            VariationType type)
        {
            // The normal table is the result for any format other than Backdraft, Cube or Chaos
            // when the rule is neither Bo3 nor Bo5.
            Dictionary<VariationType, ApiType.Type> apiTypes = NormalApiTypes;

            // The three format checks are exclusive and come first; a rule-based choice applies
            // only when none of them matches.
            if (twoPickFormat == TwoPickFormat.Backdraft) {
                apiTypes = BackdraftApiTypes;
            }
            else if (twoPickFormat == TwoPickFormat.Cube) {
                apiTypes = CubeApiTypes;
            }
            else if (twoPickFormat == TwoPickFormat.Chaos) {
                apiTypes = ChaosApiTypes;
            }
            else if (rule == RoomConnectController.BattleRule.Bo3
                || rule == RoomConnectController.BattleRule.Bo5) {
                // This is reached only for a format outside Backdraft, Cube and Chaos; a Bo3 or
                // Bo5 rule switches to the multi-battle table. For example, a normal format with
                // Bo3 and Finish gives OpenRoom2PickMultiBattleMatchFinish.
                apiTypes = MultiApiTypes;
            }

            // The Dictionary indexer throws KeyNotFoundException if the step is absent from the
            // chosen table. Every table here lists all six VariationType values.
            return apiTypes[type];
        }
    }
}
