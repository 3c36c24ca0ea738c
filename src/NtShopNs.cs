/*
 * Shows one crystal product offer. Init wires the buy button to the caller's callback and the web
 * button to a web view, then picks one of two background textures and description keys by
 * comparing the goods' crystal_num with a threshold read from a text entry. The chosen texture
 * loads asynchronously, and OnDestroy releases its asset group.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Cute;
using Wizard;
using Wizard.Scripts.Network.Data.TaskData;


public class NtShopNs : MonoBehaviour
{
    public UILabel txtTip;
    public UILabel txtDescription;
    public GameObject btnBuy;
    public GameObject btnWeb;
    public UITexture bg;
    /// <summary>
    /// Created in Init, so it holds only the path this offer loaded.
    /// </summary>
    private List<string> texList;
    private List<string> texNameList = new List<string> { "tokkuten_crystal08", "tokkuten_crystal10" };
    private List<string> txtDesList = new List<string> { "Nt_Shop_101", "Nt_Shop_104" };

    public void Init(Wizard.PurchaseRewardTask.PurchaseDetail.goods_info goodsInfo, Action BuyNs)
    {
        UIEventListener.Get(btnBuy).onClick = (g) => {
            BuyNs();
        };

        UIEventListener.Get(btnWeb).onClick = (g) => {
            UIManager.GetInstance().WebViewHelper.OpenWebViewZenvalor(SystemText.Get("Nt_Shop_106"), SystemText.Get("Nt_Shop_093"));
        };

        string textureName = "";
        string txtDescribe = "";
        texList = new List<string>();

        // The threshold text must parse as an integer or int.Parse throws. The comparison is
        // inclusive: with a threshold of 500, crystal_num 500 picks index 0 and 501 picks index 1.
        if (goodsInfo.crystal_num <= int.Parse(SystemText.Get("Nt_Shop_107"))){
            textureName = texNameList[0];
            txtDescribe = txtDesList[0];
        }
        else
        {
            textureName = texNameList[1];
            txtDescribe = txtDesList[1];
        }

        texList.Add(Toolbox.ResourcesManager.GetAssetTypePath(textureName, Cute.ResourcesManager.AssetLoadPathType.NtActivity));
        Toolbox.ResourcesManager.StartCoroutine_LoadAssetGroupAsync(texList, () =>
        {
            bg.mainTexture = Toolbox.ResourcesManager.LoadObject(Toolbox.ResourcesManager.GetAssetTypePath(textureName, Cute.ResourcesManager.AssetLoadPathType.NtActivity, true), true) as Texture;
        });

        txtDescription.text = SystemText.Get(txtDescribe);
        txtTip.text = SystemText.Get("Nt_Shop_094");
    }

    void OnDestroy()
    {
        Toolbox.ResourcesManager.RemoveAssetGroup(texList);
    }

}
