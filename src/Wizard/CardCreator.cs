/*
 * Builds one card list entry. It instantiates the template, places, scales and tags it with the
 * card id, fills its labels from the card master of the given format, shows the sleeve until the
 * picture requested through RequestTexture arrives, and returns the object.
 */
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// Makes the cards of the card lists from the card list template: the sleeve shows until the
	/// card's picture has loaded, with its name, cost, attack and life.
	/// </summary>
	public class CardCreator : CardCreatorBase
	{
		public const string CARD_TEMPLATE_PATH = "UI/layoutParts/CardListTemplate";

		public override GameObject Create(int cardId, Transform parent, UITexture sleeveOriginal, float scale, IFormatBehavior formatBehavior)
		{
			GameObject prefab = Resources.Load<GameObject>(CARD_TEMPLATE_PATH);
			// When the resource is missing the template is built in code instead, so the steps
			// below run either way.
			GameObject obj = prefab != null ? Object.Instantiate(prefab) : CardListTemplate.BuildPrefab();
			obj.SetActive(true);
			CardListTemplate template = obj.GetComponent<CardListTemplate>();
			template.SetParentAndResetPos(parent);
			template.SetScale(scale);
			template.SetId(cardId);
			CharIdx charIdx = obj.GetComponent<CharIdx>();
			// Reuses a CharIdx already on the template, so the object never ends up with two.
			if (charIdx == null)
			{
				charIdx = obj.AddComponent<CharIdx>();
			}
			charIdx.SetCardId(cardId);
			if (parent != null)
			{
				// Only the root object takes the parent's layer; its children keep their own.
				obj.layer = parent.gameObject.layer;
			}

			CardParameter card = CardMaster.GetInstance(formatBehavior.CardMasterId).GetCardParameterFromId(cardId);
			SetLabel(template._nameLabel, card.CardName);
			SetLabel(template._costLabel, card.Cost.ToString());
			// Only NORMAL cards show attack and life; any other CharaType gets empty labels and
			// shows just its name and cost.
			bool isUnit = card.CharType == CardBasePrm.CharaType.NORMAL;
			SetLabel(template._atkLabel, isUnit ? card.Atk.ToString() : string.Empty);
			SetLabel(template._lifeLabel, isUnit ? card.Life.ToString() : string.Empty);
			if (template._newLabel != null)
			{
				template._newLabel.gameObject.SetActive(GameMgr.GetIns().GetDataMgr().IsNewCard(cardId));
			}
			if (template._cardTexture != null && sleeveOriginal != null)
			{
				// Set before RequestTexture so the sleeve shows until the picture loads.
				template._cardTexture.mainTexture = sleeveOriginal.mainTexture;
			}
			RequestTexture(template._cardTexture, GetCardTexturePath(card));
			return obj;
		}

		private static void SetLabel(UILabel label, string text)
		{
			if (label != null)
			{
				label.text = text;
			}
		}
	}
}
