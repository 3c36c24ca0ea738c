/*
 * Runs the battle pass purchase flow. Create fetches purchase info over the network first and only
 * then builds the dialog. Initialize stores the dialog and a refresh callback, loads every product
 * poster, and clones a hidden template view into a grid for each product. A buy click checks
 * crystals, opens a confirmation, and sends the buy request on confirm. Success updates the
 * crystal display, calls the refresh callback, queues the reward dialog if rewards came back and
 * hides the purchase banner on the home page. Loaded posters are released in OnDestroy.
 */
using System.Collections.Generic;
using Cute;
using UnityEngine;
using UnityEngine.UI;

namespace Wizard
{
    using static Cute.Toolbox;
    public class BattlePassPurchaseDialog : MonoBehaviour
    {
        private const string PATH_DIALOG_PREFAB = "UI/layoutParts/BattlePass/DialogBattlePassPurchase";
        /// <summary>
        /// The hosting dialog, kept so the buy handling can close it.
        /// </summary>
        private DialogBase _dialogBattlePassPurchase;

        [SerializeField]
        private UILabel _descriptionLabel;

        [SerializeField]
        private UILabel _haveCrystalNumLabel;

        [SerializeField]
        private BattlePassPurchaseProductView _productViewOriginal;

        [SerializeField]
        private UIGrid _productViewGrid;

        [SerializeField]
        private PurchaseConfirm _prefabPurchaseConfirmDialog;

        private List<string> _loadedResourceList;

        /// <summary>
        /// Called after a successful purchase so the caller can redraw its battle pass view; it may
        /// be null.
        /// </summary>
        private System.Action _battlePassViewUpdate;

        public static void Create(System.Action battlePassViewUpdate = null)
        {
            var task = new BattlePassPurchaseInfoTask();

            // The request runs on UIManager rather than on this component, because no dialog
            // exists yet when it starts.
            UIManager.GetInstance().StartCoroutine(NetworkManager.Connect(task,
            (e) =>
            {
                DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
                dialog.SetSize(DialogBase.Size.XL);
                dialog.SetTitleLabel(Data.SystemText.Get("BattlePass_0002"));
                GameObject childObj = Instantiate(Resources.Load(PATH_DIALOG_PREFAB)) as GameObject;
                dialog.SetObj(childObj);
                childObj.GetComponent<BattlePassPurchaseDialog>().Initialize(task.PurchaseInfo, dialog, battlePassViewUpdate);
            }));
        }

        public void Initialize(BattlePassPurchaseInfo battlePassPurchaseInfo, DialogBase dialog, System.Action battlePassViewUpdate)
        {
            _battlePassViewUpdate = battlePassViewUpdate;
            _dialogBattlePassPurchase = dialog;
            // The template stays hidden, and only its clones are shown.
            _productViewOriginal.gameObject.SetActive(false);
            _loadedResourceList = new List<string>();
            SetViewUI(battlePassPurchaseInfo);
        }

        private void OnDestroy()
        {
            UnloadResources();
        }

        private void SetViewUI(BattlePassPurchaseInfo battlePassPurchaseInfo)
        {
            _descriptionLabel.text = battlePassPurchaseInfo.Description;
            _haveCrystalNumLabel.text = PlayerStaticData.UserCrystalCount.ToString();

            LoadResources(battlePassPurchaseInfo, () =>
            {
                // Views are built only after all posters have loaded, because SetView reads each
                // poster through ResourcesManager.LoadObject.
                foreach (var item in battlePassPurchaseInfo.ProductList)
                {
                    var obj = NGUITools.AddChild(_productViewGrid.gameObject, _productViewOriginal.gameObject);
                    obj.GetComponent<BattlePassPurchaseProductView>().SetView(item, OnClickPoster, OnClickBuyButton);
                    obj.SetActive(true);
                }

                // Reposition lays out the clones that were just added under the grid.
                _productViewGrid.Reposition();
            });
        }

        private void LoadResources(BattlePassPurchaseInfo purchaseInfo, System.Action onFinishLoad)
        {
            UIManager.GetInstance().createInSceneCenterLoading(false, false, true);
            var loadPassList = new List<string>();

            foreach (var item in purchaseInfo.ProductList)
            {
                loadPassList.Add(item.GetPosterTexturePath(false));
            }

            StartCoroutine(ResourcesManager.LoadAssetGroupAsync(loadPassList, () =>
            {
                _loadedResourceList.AddRange(loadPassList);
                UIManager.GetInstance().closeInSceneCenterLoading(true);
                onFinishLoad.Call();
            }
            , true));
        }

        private void UnloadResources()
        {
            ResourcesManager.RemoveAssetGroup(_loadedResourceList);
            _loadedResourceList = null;
        }

        private void OnClickPoster(BattlePassProduct product)
        {
            BattlePassProductDetailDialog.Create(product);
        }

        private void OnClickBuyButton(BattlePassProduct product)
        {
            // With too few crystals, this shows the shortage popup and closes the dialog instead
            // of confirming; an exact match goes ahead.
            if (PlayerStaticData.UserCrystalCount < product.PriceInCrystal)
            {
                ShopCommonUtility.CreateCrystalShortagePopup();
                _dialogBattlePassPurchase.Close();
                return;
            }

            CreateBuyConfirmDialog(product);
        }

        private void CreateBuyConfirmDialog(BattlePassProduct product)
        {
            // The purchase request is sent only from this popup's confirm callback.
            var dialog = ShopCommonUtility.CreateBasePopupPurchaseConfirm(
                new EventDelegate(() =>
                {
                    ConnectBuyBattlePass(product);
                }));

            var purchaseConfirm = Instantiate(_prefabPurchaseConfirmDialog);
            dialog.SetObj(purchaseConfirm.gameObject);
            dialog.SetTitleLabel(Data.SystemText.Get("BattlePass_0004"));

            string text = Data.SystemText.Get("Shop_0101", product.Name);
            purchaseConfirm.SetClystalConfirmDialog(product.PriceInCrystal, text, PlayerStaticData.UserCrystalCount); ;
            // The purchase dialog closes as soon as the confirmation is shown.
            _dialogBattlePassPurchase.Close();
        }

        private void ConnectBuyBattlePass(BattlePassProduct product)
        {
            var task = new BattlePassBuyTask();
            task.SetParameter(product.SeasonId, product.Id);

            // This request also runs on UIManager, so it is not tied to this dialog's GameObject.
            UIManager.GetInstance().StartCoroutine(NetworkManager.Connect(task,
            (resultCode) =>
            {
                OnSuccessBuyBattlePass(product, task.RewardList);
            }));
        }

        private void OnSuccessBuyBattlePass(BattlePassProduct product, List<ReceivedReward> rewardList)
        {
            MyPageMenu.Instance.UpdateCrystalCount();
            var result = ShopCommonUtility.CreatePurchaseSuccess(product.Name);

            _battlePassViewUpdate.Call();

            // The reward dialog opens only when the success popup closes, and only if the server
            // returned at least one reward.
            if (rewardList != null && rewardList.Count > 0)
            {
                result.OnClose = () =>
                {
                    OpenRewardReceiveDialog(rewardList);
                };
            }

            // The home page banner for buying the pass is hidden only when the current scene is
            // MyPage.
            if (UIManager.GetInstance().IsCurrentScene(UIManager.ViewScene.MyPage))
            {
                MyPageMenu.Instance.HomeMenu.HideAndRepositionSubBanner("battle_pass_buy");
            }
        }

        private void OpenRewardReceiveDialog(List<ReceivedReward> rewardList)
        {
            UIManager.GetInstance().createInSceneCenterLoading(false, false, true);
            var rewardReceiveDialog = DialogCreator.CreateRewardReceiveDialog(rewardList);
            rewardReceiveDialog.SetTitleLabel(Data.SystemText.Get("BattlePass_0005"));
        }
    }
}
