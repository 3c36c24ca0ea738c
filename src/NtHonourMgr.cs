/*
 * Keeps the list of honour records and looks them up by id, falling back to the default id 100000
 * when an id is unknown. Static helpers read the player's selected honour, show an honour object
 * according to its open flag, and place a name label beside the honour image. SetTextureOrMaterial
 * applies a plain texture, or a masked material for premium honours, loading the material's assets
 * first when needed. Those asset paths gather in loadPathList until UnloadResources releases them.
 */
using System;
using System.Collections.Generic;
using static Cute.Toolbox;
using Zenvalor;
using UnityEngine;
using Wizard;
using Wizard.Scripts.Network.Data;

public class NtHonourMgr
{
    private List<NtHonour> _list = new List<NtHonour>();
	public const int DEFAULT_NTHONOUR_ID = 100000;
	
	private List<string> loadPathList = new List<string>();

	public static int UserNtHonourId
	{
		get
		{
			return global::Wizard.Data.Load.data._userInfo.selected_honour_id;
		}
		set
		{
			UserInfo userInfo = global::Wizard.Data.Load.data._userInfo;
			if (userInfo.selected_honour_id != value)
			{
				userInfo.selected_honour_id = value;
			}
		}
	}

	public static void setOpenflagVisible(GameObject honourObj)
	{
		if (honourObj != null)
		{
			honourObj.SetActive(OpenFlagMgr.IsEnabled(OpenFlagType.HONOUR_FLAG));
		}
	}

	/// <summary>
	/// A non-default honour shifts the label right by the image width, e.g. an image at x 40 with
	/// width 120 puts the label at x 160. The default honour puts the label at the image's own x. A
	/// width of -1 leaves the label width unchanged.
	/// </summary>
	public static void setHonourAndNamePos(int honour_id, UITexture honourTex, UILabel nameLabel, int resetNameLableWidth = -1)
	{
		if (honour_id != DEFAULT_NTHONOUR_ID)
		{
			nameLabel.transform.localPosition = new Vector3(honourTex.transform.localPosition.x + (float)honourTex.width, nameLabel.transform.localPosition.y, nameLabel.transform.localPosition.z);
			if (resetNameLableWidth != -1)
			{
				nameLabel.width = resetNameLableWidth;
			}
		}
		else
		{
			nameLabel.transform.localPosition = new Vector3(honourTex.transform.localPosition.x, nameLabel.transform.localPosition.y, nameLabel.transform.localPosition.z);
		}
	}

	public string GetResourcePath(int id)
	{
		return Get(id)._path;
	}

	public void Add(NtHonour honour)
	{
		_list.Add(honour);
	}

	public List<NtHonour> GetList()
	{
		return _list;
	}

	public void Acquired(int id)
	{
		Get(id).Acquired();
	}

	/// <summary>
	/// If neither the id nor the default id is in the list, the result is null.
	/// </summary>
	public NtHonour Get(int id)
	{
		NtHonour result = _list.Find((NtHonour x) => x._id == id);
		if (result == null)
		{
			result = _list.Find((NtHonour x) => x._id == DEFAULT_NTHONOUR_ID);
		}
		return result;
	}

	public bool IsPremium(int id)
	{
		return Get(id).IsPremium;
	}

	public bool IsContainsInMaster(int id)
	{
		return _list.Find((NtHonour x) => x._id == id) != null;
	}

	/// <summary>
	/// A texture passed in is used as is; otherwise the texture is loaded synchronously from the
	/// honour id's path.
	/// </summary>
	public void SetTextureOrMaterial(UITexture uiTexture, int honour_id, Texture texture = null)
	{
		Texture mainTexture;
		if (texture != null)
		{
			mainTexture = texture;
		}
		else
		{
			mainTexture = ResourcesManager.LoadObject<Texture>(ResourcesManager.GetAssetTypePath(honour_id.ToString(), Cute.ResourcesManager.AssetLoadPathType.HonourTexture));
		}
		if (IsPremium(honour_id))
		{
			Material loadedMaterial = ResourcesManager.LoadObject<Material>(ResourcesManager.GetAssetTypePath(honour_id.ToString(), Cute.ResourcesManager.AssetLoadPathType.HonourMaterial));
			// A null material means its assets are not loaded yet. The three premium paths are
			// appended, and SetMaterial runs once that group has loaded.
			if (loadedMaterial == null)
			{
				AddPremirePath(ref loadPathList, honour_id);
				ResourcesManager.StartCoroutine_LoadAssetGroupAsync(loadPathList, delegate
				{
					SetMaterial(uiTexture, honour_id, mainTexture);
				});
			}
			else
			{
				SetMaterial(uiTexture, honour_id, mainTexture);
			}
		}
		else
		{
			uiTexture.mainTexture = mainTexture;
			uiTexture.material = null;
		}
	}

	/// <summary>
	/// The honour texture is bound to the material's _MainTex and the mask to _MaskTex, with the
	/// widget's own texture slot cleared.
	/// </summary>
	private void SetMaterial(UITexture uiTexture, int honour_id, Texture mainTexture)
	{
		uiTexture.mainTexture = null;
		uiTexture.material = ResourcesManager.LoadObject<Material>(ResourcesManager.GetAssetTypePath(honour_id.ToString(), Cute.ResourcesManager.AssetLoadPathType.HonourMaterial));
		uiTexture.material.SetTexture("_MainTex", mainTexture);
		Texture maskTexture = ResourcesManager.LoadObject<Texture>(ResourcesManager.GetAssetTypePath(honour_id.ToString(), Cute.ResourcesManager.AssetLoadPathType.HonourMask));
		uiTexture.material.SetTexture("_MaskTex", maskTexture);
	}

	/// <summary>
	/// Adds the honour's material and mask paths, plus one foil texture path shared by all premium
	/// honours.
	/// </summary>
	public void AddPremirePath(ref List<string> loadPath, int honour_id)
	{
		loadPath.Add(ResourcesManager.GetAssetTypePath(honour_id.ToString(), Cute.ResourcesManager.AssetLoadPathType.HonourMaterial, false));
		loadPath.Add(ResourcesManager.GetAssetTypePath(honour_id.ToString(), Cute.ResourcesManager.AssetLoadPathType.HonourMask, false));
		loadPath.Add(ResourcesManager.GetAssetTypePath("foiltextures", Cute.ResourcesManager.AssetLoadPathType.FoilTextures, false));
	}

	public void UnloadResources()
	{
		if (loadPathList.Count > 0)
		{
			ResourcesManager.RemoveAssetGroup(loadPathList);
			loadPathList.Clear();
		}
	}

	public void LoadPlayerHonourTexRes()
	{
		string assetTypePath = ResourcesManager.GetAssetTypePath(UserNtHonourId.ToString(), Cute.ResourcesManager.AssetLoadPathType.HonourTexture, false);
		if (!loadPathList.Contains(assetTypePath))
		{
			ResourcesManager.StartCoroutine_LoadAssetGroupAsync(assetTypePath, null);
		}
	}
}
public class NtHonour
{
	public readonly int _id;
	public readonly string _name;
	public readonly string _path;
	private bool _isAcquired;
	public bool IsPremium { get; private set; }
	/// <summary>
	/// Columns are read in this order: id, text key of the name, resource path, and a premium flag.
	/// Any nonzero number in the flag marks a premium honour.
	/// </summary>
	public NtHonour(string[] columns)
	{
		int index = 0;
		_id = int.Parse(columns[index++]);
		_name = SystemText.Get(columns[index++]);
		_path = columns[index++];
		IsAcquired = global::Wizard.Data.Load.data.IsAcquiredNtHonour(_id);
		IsPremium = int.Parse(columns[index++]) != 0;
	}
	public bool IsAcquired
	{
		get
		{
			return _isAcquired;
		}
		private set
		{
			_isAcquired = value;
		}
	}
	/// <summary>
	/// Acquisition only ever moves from false to true.
	/// </summary>
	public void Acquired()
	{
		if (!IsAcquired)
		{
			IsAcquired = true;
		}
	}
}
