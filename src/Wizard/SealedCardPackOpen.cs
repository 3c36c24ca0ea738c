/*
 * Opens sealed card packs. On open it disables the back key, hides the footer and requests pack
 * info. The request's callback fills PackOpen data with the sealed gacha cards, each given a
 * sleeve id. The coroutine waits until the task reports success, then initializes the pack manager
 * with the auto-open preference, a hidden card detail dialog and SealedDeckEdit as the scene. When
 * the manager's callback fires, the view is marked ready and pack instantiation starts with a
 * fixed config.
 */
using System.Collections;
using Wizard.Scripts.Network.Data;
using UnityEngine;
using static Cute.Toolbox;
using Format = Wizard.Format;
using Wizard.Scripts.Network.Data.TaskData.Task.PackWebApi;

namespace Wizard
{
	/// <summary>
	/// シールド勝負用カードパックオープン監修。  
	/// </summary>
	public class SealedCardPackOpen : UIBase
	{
		[SerializeField] private CardPackManager _cardPackManager;

		protected override void onOpen()
		{
			base.onOpen();

			// Nothing in this class turns the back key on again.
			GameMgr.GetIns().GetInputMgr().isBackKeyEnable = false;

			StartCoroutine(OpenCoroutine());
		}

		private IEnumerator OpenCoroutine()
		{
			UIManager.GetInstance().ShowFooterMenu(false);

			var task = new PackInfoTask(ApiType.Type.ArenaSealedGetCardPackInfo);
			StartCoroutine(NetworkManager.Connect(task, code => { CreateCardPackDetail(); }));

			// Checks once per frame and stays here until the request reports success.
			while (!task.IsResultSuccess)
			{
				yield return null;
			}

			_cardPackManager.Init(PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.CARDPACK_CARD_AUTO_OPEN),
				CreateCardDetailDialog(), UIManager.ViewScene.SealedDeckEdit, () =>
				{
					UIManager.GetInstance().OnReadyViewScene(false,
						() => { _cardPackManager.StartInstantiateCardPack(CreateCardPackConfig()); });
				});
		}

		private static PackConfig CreateCardPackConfig()
		{
			var config = new PackConfig();
			config.PackId = 70;
			return config;
		}

		private static void CreateCardPackDetail()
		{
			var master = CardMaster.GetInstance(FormatBehaviorManager.GetDefaultBehaviour(Format.Sealed).CardMasterId);
			var gachaCardList = Data.ArenaData.SealedData.GachaCardList;

			foreach (var gachaCard in gachaCardList)
			{
				var cardParameter = master.GetCardParameterFromId(gachaCard.card_id);
				int cardPackId = cardParameter.CardSetId;

				if (!cardParameter.IsPhantomCard)
				{
					// A card's sleeve comes from the pack whose id equals its card set id, with a
					// fixed fallback when no pack matches.
					var packConfig = Data.PackInfo.dataList.Find(x => x.PackId == cardPackId);
					gachaCard.SleeveId = packConfig != null ? packConfig.SleeveId : 3000011;
				}
				else
				{
					gachaCard.SleeveId = 5070001;
				}
			}

			Data.PackOpen.data = new PackOpenDetail()
			{
				pack_list = gachaCardList,
				reward_list = new System.Collections.Generic.List<Wizard.Scripts.Network.Data.TaskData.Arena.Reward>()
			};
		}

		private CardDetailUI CreateCardDetailDialog()
		{
			var ui = DialogCreator.CreateCardDetailDialog(gameObject, "Detail");
			ui.IsShowFlavorTextButton = true;
			ui.IsShowVoiceButton = true;
			ui.IsShowEvolutionButton = true;
			ui.gameObject.SetActive(false);
			return ui;
		}
	}
}
