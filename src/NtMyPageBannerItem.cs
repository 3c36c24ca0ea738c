/*
 * Shows one banner's optional new-tag marker. SetData clears the title label and turns the marker
 * on only for tag type 1. Turning the marker on rebuilds its contents: it loads an icon effect
 * asynchronously and places a fresh instance under the marker object.
 */
using UnityEngine;
using System.Collections.Generic;

public class NtMyPageBannerItem : MonoBehaviour {
	
	public UILabel title;
	public GameObject newText;
	
	public void SetData(NtMyPageBannerListWrap.BannerInfo data)
	{
        title.text = "";//暂时没有标题，banner二期开发新增imagetext
        // Any tag value other than 1, including 0, hides the marker.
        if (data.TagType == 1)//NEW
        {
            SetActiveNewMark(newText, true);
        } else {
            SetActiveNewMark(newText, false);
        }
	}
	
	/// <summary>
	/// Sets the active new mark.
	/// </summary>
	/// <param name='parentObj'>
	/// Parent object.
	/// </param>
	/// <param name='isActive'>
	/// Is active.
	/// </param>
	public void SetActiveNewMark(GameObject parentObj, bool isActive)
	{
		if(parentObj == null)
            return;

        if (parentObj.activeSelf != isActive)
        {
            parentObj.SetActive(isActive);
        }

        if (isActive)
        {
            // Unity's Destroy takes effect at the end of the frame, so childCount stays fixed
            // during this loop and indexing by i still reaches every old child.
            for (int i = 0; i < parentObj.transform.childCount; ++i)
            {
                Destroy(parentObj.transform.GetChild(i).gameObject);
            }

			//load resource
            var mgr = Cute.Toolbox.ResourcesManager;

            List<string> lst = new List<string>();
            lst.Add(mgr.GetAssetTypePath("cmn_shop_icon_1", Cute.ResourcesManager.AssetLoadPathType.Effect2D, false));
            
            // The callback runs after the asset group has loaded. It creates a new copy, parents
            // it to the marker at zero local offset, sets up its particle shader, and only then
            // activates it.
            mgr.StartCoroutine_LoadAssetGroupAsync(lst, () =>
            {
                var obj = Instantiate(Cute.Toolbox.ResourcesManager.LoadObject(Cute.Toolbox.ResourcesManager.GetAssetTypePath("cmn_shop_icon_1", Cute.ResourcesManager.AssetLoadPathType.Effect2D, true), true) as GameObject) as GameObject;
                obj.transform.SetParent(parentObj.transform);
                obj.transform.localPosition = Vector3.zero;

                GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(obj, () => { }, false, false);

                obj.SetActive(true);
            }, 
            true);
            
		}		
	}
}
