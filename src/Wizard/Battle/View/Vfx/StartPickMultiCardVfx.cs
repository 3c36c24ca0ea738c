/*
 * Plays the arrival of several summoned cards as one sequence. The constructor first registers an
 * instant step that sets each summoned card's collider center to z -0.1. It then registers a
 * sequence that runs a preparation step for the summoned and overflow cards. After that, it runs
 * one summon effect per summoned card, one overflow effect per overflow card and each summoned
 * card's icon setup, all in parallel. Voice options decide which summoned card, if any, gets a
 * voice.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Wizard.Battle.Model;
using Wizard.Battle.Model.CardDataAccess;
using Wizard.Battle.Resource;
using Wizard.Battle.View;

namespace Wizard.Battle.View.Vfx
{
    public class StartPickMultiCardVfx : SequentialVfxPlayer
    {
        private readonly IBattleResourceMgr _resourceMgr;

        public StartPickMultiCardVfx(
            SkillBaseSummon.SummonedCardsList summonedCardsList,
            IBattleResourceMgr resourceMgr,
            bool           isPlayer = true,
            bool           isToken = false,
            bool           isIgnoreVoice = false,
            bool           isRandomVoice = false,
            bool           isGetoff = false,
            bool           isEvoVoice = false,
            float          voiceWaitTime = -1.0f)
        {
            _resourceMgr = resourceMgr;

            Register(InstantVfx.Create(() =>
            {
                foreach (var card in summonedCardsList)
                {
                    card.BattleCardView.Collider.center = new UnityEngine.Vector3(0.0f,0.0f,-0.1f);
                }
            }));

            Register(CreateSummonCardHandToInPlayVfx(summonedCardsList, isPlayer, isToken, isIgnoreVoice, isRandomVoice, isGetoff, isEvoVoice, voiceWaitTime));
        }

        private VfxBase CreateSummonCardHandToInPlayVfx(SkillBaseSummon.SummonedCardsList summonedCardsList, bool isPlayer, bool isToken, bool isIgnoreVoice, bool isRandomVoice, bool isGetoff = false, bool isEvoVoice = false, float voiceWaitTime = -1.0f)
        {
            var progression = SequentialVfxPlayer.Create();
            progression.Register(new SummonCardPreperationVfx(summonedCardsList.summonedCards, summonedCardsList.overflowCards));
            var parallel = ParallelVfxPlayer.Create();
            ReadOnlyCollection<SkillBaseSummon.SummonedCardsList.CardEffectPair> summonedCardEffectpairs = summonedCardsList.summonedCardEffectPairList;
            ReadOnlyCollection<SkillBaseSummon.SummonedCardsList.CardEffectPair> overflowCardEffectpairs = summonedCardsList.overflowCardEffectPairList;

            var firstCard = summonedCardEffectpairs.FirstOrDefault();
            // With random voice on, picks one index from 0 up to the summoned card count; for
            // example, 3 cards give 0, 1 or 2.
            int? randumNum = isRandomVoice == false ? (int?)null : new Random().Next(summonedCardsList.summonedCards.Count());
            for (int i = 0; i < summonedCardEffectpairs.Count; i++)
            {
                var pair = summonedCardEffectpairs[i];
                // Without a random pick, only the first pair voices, and only for tokens with
                // voices not ignored. With a random pick, only the pair at that index voices, and
                // none does when voices are ignored.
                bool isTokenVoice = isIgnoreVoice == false && isToken == true && pair == firstCard;
                if (isIgnoreVoice == false && randumNum != null && randumNum == i)
                {
                    isTokenVoice = true;
                }
                else if (randumNum != null)
                {
                    isTokenVoice = false;
                }

                // In getoff mode each card plays the getoff effect and sound at its own transform
                // instead of its summon effect, and its voice wait is fixed at -1.0 instead of
                // voiceWaitTime.
                if (isGetoff == true)
                {
                    var LeaveSe   = new DestroyVfx.FileNamePair("stt_act_getoff_1");
                    var soundMove = new LoadAndPlayEffectVfx(LeaveSe.ObjectFileName, LeaveSe.SeFileName, pair.card.BattleCardView.Transform, 0.0f);
                    parallel.Register(new SummonUnitVfx(pair.card, isToken, isTokenVoice, _resourceMgr, soundMove, isEvoVoice, -1.0f));
                }
                else
                {
                    parallel.Register(new SummonUnitVfx(pair.card, isToken, isTokenVoice, _resourceMgr, pair.summonEffect, isEvoVoice, voiceWaitTime));
                }
            }
            // Overflow cards get their position in the overflow list and no voice flag.
            for (int i = 0; i < overflowCardEffectpairs.Count; i++)
            {
                var pair = overflowCardEffectpairs[i];
                parallel.Register(new SummonUnitOverflowVfx(pair.card, i, isToken, _resourceMgr, pair.summonEffect));
            }

            // Icon setup joins the same parallel group, so it runs alongside the summon effects
            // after preparation.
            foreach(var card in summonedCardsList.summonedCards) {
                parallel.Register(card.BattleCardView.InitializeBattleCardIcon(card, card.Skills));
            }
            
            progression.Register(parallel);

            return progression;
        }
    }
}
