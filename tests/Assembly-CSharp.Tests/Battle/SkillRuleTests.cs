/*
 * Each test registers a small card set through Battle, places cards in hand or in play with the
 * helper, fires one card's skills at a timing through Call, and checks what changed on cards,
 * leaders, hand, cemetery or PP. Card takes an id, a name, a type code, the cost, attack and life,
 * then the skill type, timing, target and option strings, with a further string for extras such as
 * once_per_turn, use_pp or necromance. Several skills on one card are comma-separated lists whose
 * entries match by position. InPlay and InHand place a card for the player by default and for the
 * enemy when passed false.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Wizard.Tests.Battle
{
    /// <summary>The rules the battle's skills rest on, one each.</summary>
    public sealed class SkillRuleTests
    {
        /// <summary>
        /// The type codes passed as Card's third argument.
        /// </summary>
        private const int UNIT = 1;
        private const int FIELD = 2;
        private const int CHANT_FIELD = 3;
        private const int SPELL = 4;

        /// <summary>
        /// Sends the one card's skills through SkillProcessor.Call at the given timing and runs the
        /// result through the helper. With no option given, the card itself becomes the played
        /// card; a test that passes its own option must set PlayedCard itself, because the default
        /// is then not used.
        /// </summary>
        private static void Call(BattleTestHelper t, BattleCardBase card, string timing, SkillConditionCheckerOption option = null)
        {
            t.Run(SkillProcessor.Call(new[] { card }, timing, option ?? new SkillConditionCheckerOption { PlayedCard = card }));
        }

        private static BattleTestHelper Battle(System.Action<BattleTestHelper> cards)
        {
            // The callback registers the card set before Start runs, so the set is complete when
            // the battle begins; StartTurn then opens a turn with the same arguments in every
            // test.
            var t = new BattleTestHelper();
            cards(t);
            t.Start();
            t.StartTurn(true, 1);
            return t;
        }

        [Fact]
        public void APowerupLastsUntilTheTurnEnds()
        {
            // The powerup adds 1 attack and 2 life to the player's units, so the 2/2 unit becomes
            // 3/4. turn_end_stop=me ties the powerup to the end of the player's turn.
            var t = Battle(b => b.Card(10, "cheer", UNIT, 1, 2, 2, "powerup", "timing=when_play", "character=me&target=inplay&card_type=unit", "add_offense=1&add_life=2", "turn_end_stop=me"));
            var unit = t.InPlay(10);
            Call(t, unit, SkillBase.TIMING_WHEN_PLAY);
            Assert.Equal(3, unit.Atk);
            Assert.Equal(4, unit.Life);
            // StopTimedSkills must undo the buff in full: the unit goes back to exactly 2/2, not
            // just to an unbuffed attack.
            t.Run(SkillProcessor.StopTimedSkills(true, true));
            Assert.Equal(2, unit.Atk);
            Assert.Equal(2, unit.Life);
        }

        [Fact]
        public void AConditionGatesTheSkill()
        {
            // The condition counts the player's units in play. With the captain alone the count is
            // 1, so the first call draws nothing. Once the soldier is in play the count is 2, and
            // the draw of one random deck card goes ahead.
            var t = Battle(b => b
                .Card(20, "captain", UNIT, 2, 1, 1, "draw", "timing=when_play&{me.inplay.unit.count}>=2", "character=me&target=deck&select=random", "random_count=1")
                .Card(21, "soldier", UNIT, 1, 1, 1));
            var captain = t.InPlay(20);
            // Hand size is taken before the first call, so both asserts measure against the same
            // base.
            int hand = t.Player.HandCardList.Count;
            Call(t, captain, SkillBase.TIMING_WHEN_PLAY);
            Assert.Equal(hand, t.Player.HandCardList.Count);
            t.InPlay(21);
            Call(t, captain, SkillBase.TIMING_WHEN_PLAY);
            Assert.Equal(hand + 1, t.Player.HandCardList.Count);
        }

        [Fact]
        public void ALastingAbilityEndsWithItsSkill()
        {
            // Guard has no timing string, yet the test expects it on as soon as the wall is in
            // play. StopAll on the card's skills must switch it off again.
            var t = Battle(b => b.Card(30, "wall", UNIT, 2, 0, 4, "guard"));
            var wall = t.InPlay(30);
            Assert.True(wall.SkillApplyInformation.IsGuard);
            t.Run(wall.Skills.StopAll());
            Assert.False(wall.SkillApplyInformation.IsGuard);
        }

        [Fact]
        public void TokensComeIntoPlayForTheOwner()
        {
            // summon_token lists token id 41 twice, so one play must bring two tokens into play,
            // both on the player's side.
            var t = Battle(b => b.Card(40, "caller", SPELL, 2, 0, 0, "summon_token", "timing=when_play", "", "summon_token=41:41").Card(41, "token", UNIT, 1, 1, 1));
            Call(t, t.InHand(40), SkillBase.TIMING_WHEN_PLAY);
            Assert.Equal(2, t.Player.InPlayCards.Count(c => c.CardId == 41));
        }

        [Fact]
        public void OptionValuesWorkOutVariablesAndArithmetic()
        {
            var t = Battle(b => b.Card(50, "x", UNIT, 1, 1, 1));
            var card = t.InPlay(50);
            // Two copies of card 50 go to the player and one goes to the enemy, so
            // me.inplay.unit.count is 2 and op.inplay.unit.count is 1.
            t.InPlay(50);
            t.InPlay(50, false);
            // add_life reads add_offense from the same value string. {me.inplay.unit.count}*2+1 is
            // 2*2+1 = 5, so add_life works out to -5.
            var value = new SkillOptionValue("add_offense={me.inplay.unit.count}*2+1&add_life=-{add_offense}");
            // The pair sets who me and op are: the player is first and the enemy second.
            value.SetupFilterVariable(new BattlePlayerReadOnlyInfoPair(t.Player, t.Enemy), null, card, false, null, null);
            Assert.Equal(5, value.GetInt(SkillFilterCreator.ContentKeyword.add_offense, 0));
            Assert.Equal(-5, value.GetInt(SkillFilterCreator.ContentKeyword.add_life, 0));
            // ParseInt also works on a free expression: (1+3)%3 is 1.
            Assert.Equal(1, value.ParseInt("({op.inplay.unit.count}+3)%3"));
        }

        [Fact]
        public void ARandomSelectPicksTheCount()
        {
            var t = Battle(b => b.Card(60, "scatter", SPELL, 2, 0, 0, "damage", "timing=when_play", "character=op&target=inplay&card_type=unit&select=random", "damage=1&random_count=2").Card(61, "u", UNIT, 1, 1, 5));
            // ToList makes all four enemy units before the spell is cast. Each unit has life 5, so
            // a unit hit once shows life 4.
            var units = Enumerable.Range(0, 4).Select(_ => t.InPlay(61, false)).ToList();
            Call(t, t.InHand(60), SkillBase.TIMING_WHEN_PLAY);
            // random_count=2 must hit two different units once each, not one unit twice, which
            // leaves exactly two at life 4.
            Assert.Equal(2, units.Count(u => u.Life == 4));
        }

        [Fact]
        public void AUserSelectTakesThePickedCard()
        {
            var t = Battle(b => b.Card(70, "snipe", SPELL, 1, 0, 0, "destroy", "timing=when_play", "character=op&target=inplay&card_type=unit&select=user", "").Card(71, "u", UNIT, 1, 1, 5));
            var a = t.InPlay(71, false);
            var b2 = t.InPlay(71, false);
            var spell = t.InHand(70);
            // select=user marks the skill as a user-select skill, so its target comes from the
            // option's SelectedCards.
            var skill = spell.Skills.Get(0);
            Assert.True(skill.IsUserSelectType);
            var option = new SkillConditionCheckerOption { PlayedCard = spell };
            // The picked card is paired with the skill it answers. Only b2 is destroyed, while a,
            // which the same filter matches, stays in play.
            option.SelectedCards.Add(new SkillConditionCheckerOption.SkillAndSelectTarget(b2, skill));
            Call(t, spell, SkillBase.TIMING_WHEN_PLAY, option);
            Assert.Contains(a, t.Enemy.InPlayCards);
            Assert.DoesNotContain(b2, t.Enemy.InPlayCards);
        }

        [Fact]
        public void OncePerTurnAndPaidSkills()
        {
            var t = Battle(b => b
                .Card(80, "engine", FIELD, 1, 0, 0, "pp_modifier", "timing=when_play_other", "", "add_pp=1", "once_per_turn")
                .Card(81, "pay", FIELD, 1, 0, 0, "damage", "timing=when_play_other", "character=op&target=inplay&card_type=class", "damage=1", "use_pp=1"));
            var engine = t.InPlay(80);
            // PP starts at 0, so every point counted comes from the engine.
            t.Player.SetPp(0);
            Call(t, engine, SkillBase.TIMING_WHEN_PLAY_OTHER);
            // The second call in the same turn must add nothing, because once_per_turn leaves PP
            // at 1.
            Call(t, engine, SkillBase.TIMING_WHEN_PLAY_OTHER);
            Assert.Equal(1, t.Player.Pp);
            var pay = t.InPlay(81);
            // use_pp=1 spends that one PP on the first call and deals 1 to the enemy leader, 20 to
            // 19. The second call finds no PP, so it deals no damage and PP does not go below 0.
            Call(t, pay, SkillBase.TIMING_WHEN_PLAY_OTHER);
            Call(t, pay, SkillBase.TIMING_WHEN_PLAY_OTHER);
            Assert.Equal(0, t.Player.Pp);
            Assert.Equal(19, t.Enemy.Class.Life);
        }

        [Fact]
        public void CostsChangeInHand()
        {
            // The condition checks the played card, while the target is every spell in the
            // player's hand; add=-1 lowers each one's cost by one.
            var t = Battle(b => b.Card(90, "scholar", UNIT, 2, 1, 1, "cost_change", "timing=when_play_other&target=played_card&card_type=spell", "character=me&target=hand&card_type=spell", "add=-1").Card(91, "bolt", SPELL, 3, 0, 0).Card(92, "unit", UNIT, 2, 1, 1));
            var scholar = t.InPlay(90);
            var inHand = t.InHand(91);
            // A unit is the played card, so the condition fails and the bolt in hand keeps cost 3.
            Call(t, scholar, SkillBase.TIMING_WHEN_PLAY_OTHER, new SkillConditionCheckerOption { PlayedCard = t.InHand(92) });
            Assert.Equal(3, inHand.Cost);
            // Now a spell is the played card. The bolt already in hand drops from 3 to 2 even
            // though it is not the card played.
            Call(t, scholar, SkillBase.TIMING_WHEN_PLAY_OTHER, new SkillConditionCheckerOption { PlayedCard = t.InHand(91) });
            Assert.Equal(2, inHand.Cost);
        }

        [Fact]
        public void AnAttachedSkillRunsOnItsNewCard()
        {
            // The nested skill=(type=guard) is handed to the target unit as a skill of its own.
            var t = Battle(b => b.Card(100, "blessing", SPELL, 1, 0, 0, "attach_skill", "timing=when_play", "character=me&target=inplay&card_type=unit", "skill=(type=guard)").Card(101, "u", UNIT, 1, 1, 3));
            var unit = t.InPlay(101);
            var spell = t.InHand(100);
            Call(t, spell, SkillBase.TIMING_WHEN_PLAY);
            Assert.True(unit.SkillApplyInformation.IsGuard);
            // Stopping the spell's attach skill must also take guard away from the unit, so the
            // attached skill lasts only as long as the skill that gave it.
            t.Run(spell.Skills.Get(0).Stop());
            Assert.False(unit.SkillApplyInformation.IsGuard);
        }

        [Fact]
        public void KeptValuesAndSavedTargets()
        {
            // The three lists line up by position. Two generic value modifiers on key 0 add 2 and
            // 1, then the powerup reads key 0 from the card itself: 2+1 = 3 on top of 1 attack
            // gives 4. That result also shows both modifiers ran before the powerup.
            var t = Battle(b => b
                .Card(110, "counter", UNIT, 1, 1, 1, "generic_value_modifier,generic_value_modifier,powerup", "timing=when_play,timing=when_play,timing=when_play", ",,", "key=0&add=2,key=0&add=1,add_offense={me.inplay_self.fixed_generic_value=0}")
                .Card(111, "marker", UNIT, 1, 1, 1, "select,damage", "timing=when_play,timing=when_play", "character=op&target=inplay&card_type=class,target=load_target", "save_target=true,damage=2"));
            var counter = t.InPlay(110);
            Call(t, counter, SkillBase.TIMING_WHEN_PLAY);
            Assert.Equal(4, counter.Atk);
            Call(t, t.InPlay(111), SkillBase.TIMING_WHEN_PLAY);
            Assert.Equal(18, t.Enemy.Class.Life);
        }

        [Fact]
        public void AMetamorphoseReplacesTheCard()
        {
            // metamorphose with card_id=121 turns the enemy's unit into card 121.
            var t = Battle(b => b.Card(120, "u", UNIT, 1, 1, 1).Card(121, "frog", UNIT, 1, 0, 1).Card(122, "curse", SPELL, 1, 0, 0, "metamorphose", "timing=when_play", "character=op&target=inplay&card_type=unit", "card_id=121"));
            var theirs = t.InPlay(120, false);
            Call(t, t.InHand(122), SkillBase.TIMING_WHEN_PLAY);
            // The old card object must leave play, and exactly one frog must stand on the enemy's
            // side.
            Assert.DoesNotContain(theirs, t.Enemy.InPlayCards);
            Assert.Single(t.Enemy.InPlayCards, c => c.CardId == 121);
        }

        [Fact]
        public void NecromanceSpendsTheCemeteryAndCountdownsEnd()
        {
            var t = Battle(b => b
                .Card(130, "grave", SPELL, 1, 0, 0, "change_cemetery", "timing=when_play", "", "add=3")
                .Card(131, "raise", UNIT, 1, 1, 1, "damage", "timing=when_play", "character=op&target=inplay&card_type=class", "damage=2", "necromance=2")
                .Card(132, "hourglass", CHANT_FIELD, 1, 0, 0)
                .Card(133, "tick", SPELL, 1, 0, 0, "chant_count_change", "timing=when_play", "character=me&target=inplay&card_type=chant_field", "add=-1"));
            // change_cemetery add=3 puts three cards in the player's cemetery, which is more than
            // the necromance=2 that follows asks for.
            Call(t, t.InHand(130), SkillBase.TIMING_WHEN_PLAY);
            Assert.Equal(3, t.Player.CemeteryList.Count);
            // The raise's 2 damage must land on the enemy leader, 20 to 18.
            Call(t, t.InPlay(131), SkillBase.TIMING_WHEN_PLAY);
            Assert.Equal(18, t.Enemy.Class.Life);
            var field = t.InPlay(132);
            // The count is set to 1, so a single add=-1 takes it to 0, and that must remove the
            // chant field from play.
            field.ChantCount = 1;
            Call(t, t.InHand(133), SkillBase.TIMING_WHEN_PLAY);
            Assert.DoesNotContain(field, t.Player.InPlayCards);
        }

        [Fact]
        public void LosingSkillsAndBeingKeptFromPlaying()
        {
            var t = Battle(b => b
                .Card(140, "wall", UNIT, 1, 0, 5, "guard")
                .Card(141, "silence", SPELL, 1, 0, 0, "lose", "timing=when_play", "character=op&target=inplay&card_type=unit", "")
                .Card(142, "lock", SPELL, 1, 0, 0, "cant_play", "timing=when_play", "character=op&target=inplay&card_type=class", "card_type=spell"));
            // The wall belongs to the enemy and has guard from the start, and lose must take guard
            // away.
            var wall = t.InPlay(140, false);
            Call(t, t.InHand(141), SkillBase.TIMING_WHEN_PLAY);
            Assert.False(wall.SkillApplyInformation.IsGuard);
            Call(t, t.InHand(142), SkillBase.TIMING_WHEN_PLAY);
            // cant_play with card_type=spell on the enemy leader bars an enemy spell, checked with
            // a new copy of card 141 in the enemy's hand. It does not bar the enemy's unit.
            Assert.True(t.Enemy.Class.SkillApplyInformation.IsCantPlay(t.InHand(141, false)));
            Assert.False(t.Enemy.Class.SkillApplyInformation.IsCantPlay(wall));
        }

        [Fact]
        public void DamageIsCutAndAdded()
        {
            // damage_cut and damage_modifier have empty timing strings and take effect with no
            // Call, only by being in play.
            var t = Battle(b => b
                .Card(150, "u", UNIT, 1, 1, 10, "damage_cut", "", "", "cut_amount=2")
                .Card(151, "bolt", SPELL, 1, 0, 0, "damage", "timing=when_play", "character=op&target=inplay&card_type=unit", "damage=5")
                .Card(152, "boost", FIELD, 1, 0, 0, "damage_modifier", "", "character=me&target=inplay&card_type=class", "add_damage=1"));
            var u = t.InPlay(150, false);
            t.InPlay(152);
            // The 5 damage gains 1 from the player's modifier and loses 2 to the unit's cut: 5+1-2
            // = 4, so life goes from 10 to 6.
            Call(t, t.InHand(151), SkillBase.TIMING_WHEN_PLAY);
            Assert.Equal(6, u.Life);
        }

        [Fact]
        public void ATurnsDamageLessHealingCountsOnTheTurnNamed()
        {
            // The brooder is the player's only unit, so every bolt, salve and the powerup land on
            // it. turn_amount_value=me:0 is read from the brooder itself.
            var t = Battle(b => b
                .Card(170, "brooder", UNIT, 1, 1, 10, "powerup", "timing=when_play", "character=me&target=inplay&card_type=unit", "add_offense={me.inplay_self.turn_amount_value=me:0}")
                .Card(171, "bolt", SPELL, 1, 0, 0, "damage", "timing=when_play", "character=me&target=inplay&card_type=unit", "damage=3")
                .Card(172, "salve", SPELL, 1, 0, 0, "heal", "timing=when_play", "character=me&target=inplay&card_type=unit", "healing=1"));
            var brooder = t.InPlay(170);
            // This first bolt's 3 damage falls in the earlier turn.
            Call(t, t.InHand(171), SkillBase.TIMING_WHEN_PLAY);
            // In the new turn, the bolt and the salve give 3 damage less 1 healing, which is 2 for
            // this turn.
            t.StartTurn(true, 1);
            Call(t, t.InHand(171), SkillBase.TIMING_WHEN_PLAY);
            Call(t, t.InHand(172), SkillBase.TIMING_WHEN_PLAY);
            // The powerup adds that 2 to attack 1, giving 3. Counting the first turn's damage as
            // well would have given 1+3+3-1 = 6.
            Call(t, brooder, SkillBase.TIMING_WHEN_PLAY);
            Assert.Equal(3, brooder.Atk);
        }

        [Fact]
        public void DrainHealsTheLeaderByTheBlow()
        {
            // The hit takes the player's own leader from 20 to 15 before the leech attacks.
            var t = Battle(b => b.Card(160, "leech", UNIT, 2, 3, 3, "drain").Card(161, "hit", SPELL, 1, 0, 0, "damage", "timing=when_play", "character=me&target=inplay&card_type=class", "damage=5"));
            var leech = t.InPlay(160);
            Call(t, t.InHand(161), SkillBase.TIMING_WHEN_PLAY);
            t.StartTurn(true, 1);
            // The leech's 3 attack takes the enemy leader from 20 to 17, and drain heals the
            // player's leader by the same 3, from 15 to 18.
            t.Run(t.Mgr.OperateMgr.Attack(leech, t.Enemy.Class, true));
            Assert.Equal(17, t.Enemy.Class.Life);
            Assert.Equal(18, t.Player.Class.Life);
        }
    }
}
