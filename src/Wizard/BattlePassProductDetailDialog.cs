/*
 * Opens a dialog with a battle pass product's description and detail poster. Create builds the
 * dialog frame, loads the content prefab from Resources and initializes it. The poster loads
 * asynchronously behind a loading indicator and is assigned once loading ends. Its asset group is
 * released when the component is destroyed.
 */
using System.Collections.Generic;
using Cute;
using UnityEngine;
using UnityEngine.UI;

namespace Wizard
{
    using static Cute.Toolbox;
    public class BattlePassProductDetailDialog : MonoBehaviour
    {
        private const string PATH_DIALOG_PREFAB = "UI/layoutParts/BattlePass/DialogBattlePassProductDetail";

        [SerializeField]
        private UILabel _descriptionLabel;

        [SerializeField]
        private UITexture _posterTexture;

        private List<string> _loadedResourceList;

        public static void Create(BattlePassProduct product)
        {
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
            dialog.SetSize(DialogBase.Size.M);
            dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
            dialog.SetPanelDepth(100);
            dialog.SetTitleLabel(Data.SystemText.Get("BattlePass_0003"));
            GameObject childObj = Instantiate(Resources.Load(PATH_DIALOG_PREFAB)) as GameObject;
            dialog.SetObj(childObj);
            childObj.GetComponent<BattlePassProductDetailDialog>().Initialize(product);
        }

        public void Initialize(BattlePassProduct product)
        {
            _descriptionLabel.text = product.Description;
            // The list is created before loading starts, so both the load callback and OnDestroy
            // have a list to work with.
            _loadedResourceList = new List<string>();

            LoadResources(product, () =>
            {
                _posterTexture.mainTexture = ResourcesManager.LoadObject(product.GetDetailPosterTexturePath()) as Texture;
            });
        }

        private void OnDestroy()
        {
            UnloadResources();
        }

        private void LoadResources(BattlePassProduct product, System.Action onFinishLoad)
        {
            UIManager.GetInstance().createInSceneCenterLoading(false, false, true);
            var loadPassList = new List<string>();

            loadPassList.Add(product.GetDetailPosterTexturePath(false));

            StartCoroutine(ResourcesManager.LoadAssetGroupAsync(loadPassList, () =>
            {
                // Paths are recorded only after the load finishes, so the release in OnDestroy
                // covers only what has finished loading.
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
    }
}
