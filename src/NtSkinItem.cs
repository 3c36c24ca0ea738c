/*
 * Plain data holder for one skin entry: its ID, two texture paths, character master data and
 * optional product info, all set by the constructor.
 */
using UnityEngine;

[SerializeField]
public class NtSkinItem
{
    public string SkinID;
    public string LoadTexPath;
    public string FetchTexPath;
    public Wizard.ClassCharacterMasterData CharaPrm;
    public Wizard.Scripts.Network.Data.TaskData.SkinPurchase.SkinProductInfo productInfo;

    /// <summary>
    /// info defaults to null, so entries can be built without a product record.
    /// </summary>
    public NtSkinItem(string id, string loadPath, string texPath, Wizard.ClassCharacterMasterData data, Wizard.Scripts.Network.Data.TaskData.SkinPurchase.SkinProductInfo info = null)
    {
        this.SkinID = id;
        this.LoadTexPath = loadPath;
        this.FetchTexPath = texPath;
        this.CharaPrm = data;
        this.productInfo = info;
    }
}
