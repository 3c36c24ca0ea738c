/*
 * Turns recorded operations into commands and runs them again on a live battle. Create reads one
 * JSON operation and picks a command by its name, storing card index names such as "p12" rather
 * than cards. When Operation runs, FindCard resolves those names against the battle as it stands,
 * calls the matching OperateMgr action and hands the resulting effect to the effect manager.
 * Commands must therefore run in their recorded order, since each lookup depends on where cards
 * are at that moment.
 */
using System.Collections.Generic;
using System.Linq;
using LitJson;
using Wizard.Battle.Recovery;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Operation
{
    /// <summary>
    /// An operation of a record made again: the cards are named by index ("p12", "e3") and looked
    /// up on the battle as it stands when the command runs.
    /// </summary>
    public abstract class RecordedOperationCommand : IOperationCommand
    {
        protected readonly string _cardIndexName;

        protected RecordedOperationCommand(string cardIndexName)
        {
            _cardIndexName = cardIndexName;
        }

        public abstract void Operation(BattleManagerBase battleMgr);

        /// <summary>The command of one recorded operation ("ope", or "operation" in a network record); null for one that changes nothing.</summary>
        public static IOperationCommand Create(JsonData operation)
        {
            // Reads "ope" first and falls back to "operation". If neither is a string, ope is null
            // and the switch returns null.
            string ope = ReadString(operation, "ope") ?? ReadString(operation, "operation");
            string index = ReadString(operation, "index");
            List<string> targets = new List<string>();
            // Targets are read only when the key holds an array; otherwise the list stays empty
            // and commands receive no targets.
            if (operation.IsObject && operation.Keys.Contains(OperationRecorderBase.TARGETS_KEY) && operation[OperationRecorderBase.TARGETS_KEY].IsArray)
            {
                JsonData list = operation[OperationRecorderBase.TARGETS_KEY];
                for (int i = 0; i < list.Count; i++)
                {
                    targets.Add((string)list[i]);
                }
            }
            switch (ope)
            {
                case "play":
                    return new PlayOperationCommand(index, targets);
                case "attack":
                    // Attack reads its single target from "target", not from the targets array.
                    return new AttackOperationCommand(index, ReadString(operation, "target"));
                case "evolve":
                    return new EvolveOperationCommand(index, targets);
                case "comp_fusion":
                    return new FusionOperationCommand(index, targets);
                case "turn_end":
                    return new TurnEndOperationCommand();
                default:
                    return null;
            }
        }

        private static string ReadString(JsonData data, string key)
        {
            // Returns null for a non-object, a missing key, a JSON null or a non-string value, so
            // a missing index becomes a null name.
            return data.IsObject && data.Keys.Contains(key) && data[key] != null && data[key].IsString ? (string)data[key] : null;
        }

        /// <summary>The card of an index name: the side's leader, hand, field, deck or cemetery.</summary>
        protected static BattleCardBase FindCard(BattleManagerBase battleMgr, string indexName)
        {
            int index;
            // Names that do not parse resolve to no card.
            if (!SetupConditionInfo.TryParseIndexName(indexName, out index))
            {
                return null;
            }
            // A leading 'p' picks the player's side and any other letter the opponent's, so "e3"
            // looks on the opponent's side for index 3.
            BattlePlayerBase side = battleMgr.GetBattlePlayer(indexName[0] == 'p');
            if (side.Class != null && side.Class.Index == index)
            {
                return side.Class;
            }
            // The leader is checked first, then hand, in-play, deck and cemetery in that order,
            // and the first card with the index wins. Null entries are skipped, and no match gives
            // null.
            return side.HandCardList.Concat(side.InPlayCards).Concat(side.DeckCardList).Concat(side.CemeteryList)
                .FirstOrDefault(c => c != null && c.Index == index);
        }

        protected static List<BattleCardBase> FindCards(BattleManagerBase battleMgr, IEnumerable<string> indexNames)
        {
            // Names that resolve to no card are dropped, so the list keeps the recorded order but
            // can be shorter than the recorded targets.
            return indexNames.Select(n => FindCard(battleMgr, n)).Where(c => c != null).ToList();
        }

        protected static void Register(BattleManagerBase battleMgr, VfxBase vfx)
        {
            battleMgr.VfxMgr.RegisterSequentialVfx(vfx);
        }
    }

    /// <summary>A card played from hand, with the targets it chose.</summary>
    public class PlayOperationCommand : RecordedOperationCommand
    {
        private readonly List<string> _targets;

        public PlayOperationCommand(string cardIndexName, List<string> targets) : base(cardIndexName)
        {
            _targets = targets;
        }

        public override void Operation(BattleManagerBase battleMgr)
        {
            BattleCardBase card = FindCard(battleMgr, _cardIndexName);
            if (card != null)
            {
                // A card that cannot be found makes the command do nothing; the card's own
                // IsSelfTurn is passed as the turn flag.
                Register(battleMgr, battleMgr.OperateMgr.PlayCard(card, card.IsSelfTurn, FindCards(battleMgr, _targets), true));
            }
        }
    }

    public class AttackOperationCommand : RecordedOperationCommand
    {
        private readonly string _targetIndexName;

        public AttackOperationCommand(string cardIndexName, string targetIndexName) : base(cardIndexName)
        {
            _targetIndexName = targetIndexName;
        }

        public override void Operation(BattleManagerBase battleMgr)
        {
            BattleCardBase attacker = FindCard(battleMgr, _cardIndexName);
            BattleCardBase target = FindCard(battleMgr, _targetIndexName);
            // Both attacker and target must resolve, or the attack is skipped.
            if (attacker != null && target != null)
            {
                Register(battleMgr, battleMgr.OperateMgr.Attack(attacker, target, attacker.IsSelfTurn));
            }
        }
    }

    public class EvolveOperationCommand : RecordedOperationCommand
    {
        private readonly List<string> _targets;

        public EvolveOperationCommand(string cardIndexName, List<string> targets) : base(cardIndexName)
        {
            _targets = targets;
        }

        public override void Operation(BattleManagerBase battleMgr)
        {
            BattleCardBase card = FindCard(battleMgr, _cardIndexName);
            if (card != null)
            {
                Register(battleMgr, battleMgr.OperateMgr.EvolutionCard(card, card.IsSelfTurn, FindCards(battleMgr, _targets)));
            }
        }
    }

    /// <summary>A card made from others in hand (its ingredients are the recorded targets).</summary>
    public class FusionOperationCommand : RecordedOperationCommand
    {
        private readonly List<string> _ingredients;

        public FusionOperationCommand(string cardIndexName, List<string> ingredients) : base(cardIndexName)
        {
            _ingredients = ingredients;
        }

        public override void Operation(BattleManagerBase battleMgr)
        {
            BattleCardBase card = FindCard(battleMgr, _cardIndexName);
            if (card != null)
            {
                Register(battleMgr, battleMgr.OperateMgr.FusionCard(card, card.IsSelfTurn, FindCards(battleMgr, _ingredients)));
            }
        }
    }
}
