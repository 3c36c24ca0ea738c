/*
 * Shows one exchangeable emotion product: its name from master data and its texture once the asset
 * is ready. SetProductData stores the product and a shared list of loaded file paths, then starts
 * a coroutine. The coroutine polls that list every frame until the product's image path appears in
 * it, then loads the texture. A click plays a sound and passes the stored product to
 * OnClickCallBack.
 */
using Cute;
using static Cute.Toolbox;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Wizard;

public class NtEmotionProductItem : MonoBehaviour
{

    [SerializeField]
    private UITexture productTex;
    [SerializeField]
    private UILabel productName;
    [SerializeField]
    private GameObject btnObj;
    [SerializeField]
    private UISprite sprSelected;

    public Action<ExchangeInfoTask.ExchangeProduct> OnClickCallBack;
    public ExchangeInfoTask.ExchangeProduct currentData;
    List<string> LoadFileList;

    // Use this for initialization
    void Awake()
    {
        // Until SetProductData has run, currentData is null, so a click only plays the sound.
        UIEventListener.Get(btnObj).onClick =
            (go) =>
            {
                // Play Sound.
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SWITCH_MENU);

                // Do Callback.
                if (OnClickCallBack != null && currentData != null)
                {
                    OnClickCallBack(currentData);
                }
            };
    }

    #region View Setting

    public void SetHighLight( bool isHighLight )
    {
        MonoUtils.SetActive(sprSelected, isHighLight);
    }

    /// <summary>
    /// Display Product Data.
    /// </summary>
    public void SetProductData(ExchangeInfoTask.ExchangeProduct product, List<string> loadList)
    {
        currentData = product;
        LoadFileList = loadList;
        // Only the first reward is read, so the product needs at least one reward, and its detail
        // id must be a key in ZenvalorEmotionData.
        var emotionData = Wizard.Data.Master.ZenvalorEmotionData[(int)product.rewards[0].reward_detail_id];
        productName.text = Wizard.Data.Master.ZenvalorEmotionConfigTextDic[emotionData.stamp_description];

        StartCoroutine(Co_SetEmotion());
    }

    IEnumerator Co_SetEmotion()
    {
        yield return null;
        
        // The old texture is cleared first, so a reused item shows nothing until the new image is
        // ready.
        productTex.mainTexture = null;
        string emotion_file_name = Cute.Toolbox.ResourcesManager.GetAssetTypePath(currentData.item_image, Cute.ResourcesManager.AssetLoadPathType.ExchangeEmotionItem, false);

         // Waits on the caller-owned list, which is expected to be filled elsewhere. If the path
         // is never added, this loops every frame while the object stays active.
         while (true)
         {
             if (LoadFileList.Contains(emotion_file_name))
             {
                 break;
             }
             yield return null;
         }
         emotion_file_name = Cute.Toolbox.ResourcesManager.GetAssetTypePath(currentData.item_image, Cute.ResourcesManager.AssetLoadPathType.ExchangeEmotionItem, true);
         productTex.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(emotion_file_name);
    }
    #endregion
}
