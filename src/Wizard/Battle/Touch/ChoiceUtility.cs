using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Touch
{
    /// <summary>
    /// The cards a choice skill offers: one card made for each id of its card_id option, of which
    /// the player picks select_count (one without it). Also the look of the picks on the choice
    /// screen and what becomes of the cards when the choice ends.
    /// </summary>
    public static class ChoiceUtility
    {
        private const string BUTTON_SPRITE_OFF = "btn_common_02_m2_off";
        private const string BUTTON_SPRITE_ON = "btn_common_02_m2_on";

        /// <summary>The ids of the cards the choice skill offers.</summary>
        public static List<int> GetChoiceCardIds(SkillBase choiceSkill)
        {
            return SkillOptionValue.ParseOptionTokenID(choiceSkill.OptionValue.GetOption(SkillFilterCreator.ContentKeyword.card_id)).ToList();
        }

        /// <summary>Makes the offered cards for the acting card's side; each knows the card it stands for.</summary>
        public static List<BattleCardBase> CreateChoiceTokenCards(BattleCardBase actCard, IPlayerView playerView, SkillBase choiceSkill, BattleManagerBase battleMgr)
        {
            var cards = new List<BattleCardBase>();
            foreach (int id in GetChoiceCardIds(choiceSkill))
            {
                var card = battleMgr.CreateBattleCardWithGameObject(new BattleManagerBase.CardCreateInfo(id, actCard.IsPlayer, true, NetworkBattleDefine.NetworkCardPlaceState.None, false, choiceSkill), new BattleManagerBase.IndexInfo(-1)).Value;
                card.TransformBaseCard = actCard;
                if (card.BattleCardView.GameObject != null && battleMgr.ChoiceCardHolder != null)
                {
                    card.BattleCardView.Transform.SetParent(battleMgr.ChoiceCardHolder.transform, false);
                }
                cards.Add(card);
            }
            return cards;
        }

        /// <summary>How many of the offered cards the player picks.</summary>
        public static int GetNumberOfCardsToSelect(SkillBase choiceSkill)
        {
            if (choiceSkill == null)
            {
                return 1;
            }
            int count = choiceSkill.OptionValue.GetInt(SkillFilterCreator.ContentKeyword.select_count, 1);
            int offered = GetChoiceCardIds(choiceSkill).Count;
            return offered > 0 ? Mathf.Clamp(count, 1, offered) : Mathf.Max(1, count);
        }

        /// <summary>The picks in the order the cards were offered, whatever order they were tapped in.</summary>
        public static List<BattleCardBase> SortSelectedChoiceCards(List<BattleCardBase> choiceCards, List<BattleCardBase> chosenCards)
        {
            return choiceCards.Where(chosenCards.Contains).ToList();
        }

        /// <summary>Shows a card's button as picked or not; with several to pick, the card's check too.</summary>
        public static void ToggleChoiceButtonSprite(UIButton button, GameObject check, bool isSelected, int choiceNumber, bool isWatch, bool isComplete = false)
        {
            if (button != null)
            {
                button.normalSprite = isSelected ? BUTTON_SPRITE_ON : BUTTON_SPRITE_OFF;
                button.isEnabled = isSelected || !isComplete;
            }
            if (check != null)
            {
                check.SetActive(isSelected && choiceNumber > 1);
            }
        }

        /// <summary>Turns off the frame effects that mark the offered cards.</summary>
        public static void StopChoiceEffects(IEnumerable<BattleCardBase> choiceCards)
        {
            if (choiceCards == null)
            {
                return;
            }
            foreach (var card in choiceCards)
            {
                card.BattleCardView.ShowInHandFrameEffect(false);
                card.BattleCardView.SetNotCancelColliderEnable(false);
            }
        }

        /// <summary>
        /// Whether no other card of the acting card's id is in its hand, so the offered cards'
        /// resources are not shared and can be let go.
        /// </summary>
        public static bool DoesDuplicateCardNotExistInHand(BattleCardBase actCard)
        {
            return !actCard.SelfBattlePlayer.HandCardList.Any(c => c != actCard && c.CardId == actCard.CardId);
        }

        /// <summary>Whether the picked card has a skill of its own that asks for targets.</summary>
        public static bool DoesChoiceCardHaveSelectSkill(BattleCardBase choiceCard, SkillBase choiceSkill)
        {
            return choiceCard.Skills.Any(s => s != choiceSkill && s.IsSelectType);
        }

        /// <summary>An evolve choice was given up: the offered cards go back out of sight.</summary>
        public static void PlayCancelEvolveChoiceAnimation(List<BattleCardBase> choiceCards, BattleManagerBase battleMgr)
        {
            battleMgr.VfxMgr.RegisterSequentialVfx(InstantVfx.Create(() =>
            {
                foreach (var card in choiceCards)
                {
                    var cardObject = card.BattleCardView.GameObject;
                    if (cardObject == null)
                    {
                        continue;
                    }
                    if (battleMgr.ChoiceCardHolder != null)
                    {
                        cardObject.transform.SetParent(battleMgr.ChoiceCardHolder.transform);
                    }
                    cardObject.SetActive(false);
                }
            }));
        }

        /// <summary>
        /// The picked card becomes the card the player plays: it takes the acting card's place in
        /// the hand and its skill's targets are chosen next.
        /// </summary>
        public static void SetupChoiceCardForSkillTargetSelect(BattleCardBase choiceCard, BattlePlayer battlePlayer)
        {
            var actCard = choiceCard.TransformBaseCard;
            var hand = battlePlayer.HandCardList;
            int index = actCard != null ? hand.IndexOf(actCard) : -1;
            if (index >= 0)
            {
                hand[index] = choiceCard;
            }
            else if (!hand.Contains(choiceCard))
            {
                hand.Add(choiceCard);
            }
            if (choiceCard.BattleCardView.GameObject != null)
            {
                choiceCard.BattleCardView.GameObject.SetActive(true);
            }
        }

        /// <summary>
        /// The picked card's targets are chosen: the acting card shows in the play queue again, in
        /// the place of the picked card.
        /// </summary>
        public static void SetupActingChoiceCardToBePlayedFromQueue(BattleCardBase actCard, BattleCardBase transformCard, BattlePlayer battlePlayer)
        {
            if (transformCard != null && transformCard.BattleCardView.GameObject != null)
            {
                battlePlayer.BattleView.PlayQueueView.ForceRemoveCardFromView(transformCard.BattleCardView);
                transformCard.BattleCardView.GameObject.SetActive(false);
            }
            if (actCard.BattleCardView.GameObject != null)
            {
                actCard.BattleCardView.GameObject.SetActive(true);
            }
            battlePlayer.BattleView.RegisterPlayCard(actCard);
        }
    }
}
