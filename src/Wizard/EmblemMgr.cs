/*
 * Keeps the emblem list, resolves a long ID with a fallback to the default emblem, and draws an
 * emblem onto a UITexture. Premium emblems use a material that holds the texture and a mask. When
 * that material is not yet loadable, its paths and the foil texture group join the shared
 * loadPathList, and an async group load applies it later. UnloadEmblemResources releases that
 * list.
 */
using System.Collections.Generic;
using Wizard.MasterData;
using UnityEngine;

namespace Wizard
{
	public class EmblemMgr
	{
		private List<Emblem> _list = new List<Emblem> ();

		public void Add (Emblem emblem)
		{
			_list.Add (emblem);
		}

		public List<Emblem> GetList ()
		{
			return _list;
		}

		public bool IsContainsInMaster (long id)
		{
			// Unlike Get, this reports absence instead of falling back to the default.
			return _list.Find (x => x._id == id) != null;
		}

		public Emblem Get (long id)
		{
			Emblem e = _list.Find (x => x._id == id);

			// An ID missing from the list resolves to the emblem named by DefaultEmblemId.
			if (e == null) {
				e = Get (Data.Load.data.DefaultEmblemId);
			}

			// An emblem that exists but is not enabled in the current language is also swapped for
			// the default.
			if (e != null && !e.IsEnableInCurrentLanguage) {
				e = Get (Data.Load.data.DefaultEmblemId);
			}

			return e;
		}

		public string GetResourcePath (long id)
		{
			// Because Get falls back, an unknown ID gives the default emblem's path.
			return Get (id)._path;
		}

		public void Acquired (long id)
		{
			Get (id).Acquired ();
		}
	
		public void UnsetNew (long id)
		{
			Get (id).UnsetNew ();
		}

		public void SetNew (long id)
		{
			Get (id).SetNew ();
		}

		public bool IsPremium(long id)
		{
			return Get (id).IsPremium;
		}

		/// <summary>
		/// A passed texture is used as is, and no size-based load happens. Premium emblems may
		/// finish later, inside the async load callback.
		/// </summary>
		/// <summary>
		/// The master's Emblem on a texture, for callers that name the class
		/// (EmblemMgr.SetEmblemTextureOrMaterial); held managers call it as before, through
		/// EmblemMgrExtension.
		/// </summary>
		public static void SetEmblemTextureOrMaterial (UITexture uiTexture, long emblem_id, PlayerStaticData.EmblemTexSize emblem_size, Texture texture = null)
		{
			// Goes through Data.Master's instance, so paths for async loads land in that
			// instance's loadPathList.
			Data.Master.EmblemMgr.SetTextureOrMaterial(uiTexture, emblem_id, emblem_size, texture);
		}

		public void SetTextureOrMaterial (UITexture uiTexture, long emblem_id, PlayerStaticData.EmblemTexSize emblem_size, Texture texture = null)
		{
			Texture mainTexture;

			//テクスチャが渡されていれば優先する
			if (texture != null) {
				mainTexture = texture;
			} else {
				// Only size S picks the small asset; every other size loads the medium one.
				mainTexture = (emblem_size == PlayerStaticData.EmblemTexSize.S) ?
					Cute.Toolbox.ResourcesManager.LoadObject<Texture> (Cute.Toolbox.ResourcesManager.GetAssetTypePath (emblem_id.ToString (), Cute.ResourcesManager.AssetLoadPathType.Emblem_S)):
					Cute.Toolbox.ResourcesManager.LoadObject<Texture> (Cute.Toolbox.ResourcesManager.GetAssetTypePath (emblem_id.ToString (), Cute.ResourcesManager.AssetLoadPathType.Emblem_M));
			}

			//プレミアムの称号ならマテリアルも合成する
			if (IsPremium(emblem_id)) {

				//マテリアルがなければ読み込み、渡されたテクスチャも使うので、コールバックを使う
				if(Cute.Toolbox.ResourcesManager.LoadObject<Material> (Cute.Toolbox.ResourcesManager.GetAssetTypePath (emblem_id.ToString (), Cute.ResourcesManager.AssetLoadPathType.EmblemMaterial)) == null){

					//非同期で読み込む物をloadPathListに追加する
					this.AddEmblemPremirePath (ref loadPathList, emblem_id);

					//必要なマテリアルを追加で読み込み
					Cute.Toolbox.ResourcesManager.StartCoroutine_LoadAssetGroupAsync (loadPathList,
						() => {
							// Runs once the group load completes, using the main texture chosen
							// before the load began.
							SetEmblemMaterial (uiTexture, emblem_id, mainTexture);
						}
					);
				}else{
					// The material already loads, so it is applied at once with no async step.
					SetEmblemMaterial (uiTexture, emblem_id, mainTexture);
				}
			} else {
				uiTexture.mainTexture = mainTexture;
				// Clearing the material drops any premium material left on this UITexture by an
				// earlier emblem.
				uiTexture.material = null;
			}
		}

		//マテリアル、マスクなどからマテリアルを生成する
		private void SetEmblemMaterial(UITexture uiTexture, long emblem_id, Texture mainTexture){

			// The texture is shown through the material's _MainTex instead of the widget's
			// mainTexture.
			uiTexture.mainTexture = null;
			uiTexture.material = Cute.Toolbox.ResourcesManager.LoadObject<Material> (Cute.Toolbox.ResourcesManager.GetAssetTypePath (emblem_id.ToString (), Cute.ResourcesManager.AssetLoadPathType.EmblemMaterial));
			uiTexture.material.SetTexture ("_MainTex", mainTexture);

			Texture motif = Cute.Toolbox.ResourcesManager.LoadObject<Texture> (Cute.Toolbox.ResourcesManager.GetAssetTypePath (emblem_id.ToString (), Cute.ResourcesManager.AssetLoadPathType.EmblemMask));
			uiTexture.material.SetTexture ("_MaskTex", motif);
		}

		public void AddEmblemPremirePath(ref List<string> loadPath, long emblem_id)
		{
			loadPath.Add (Cute.Toolbox.ResourcesManager.GetAssetTypePath (emblem_id.ToString (), Cute.ResourcesManager.AssetLoadPathType.EmblemMaterial, false));
			loadPath.Add (Cute.Toolbox.ResourcesManager.GetAssetTypePath (emblem_id.ToString (), Cute.ResourcesManager.AssetLoadPathType.EmblemMask, false));
			// Emblems also queue the foil texture group under the fixed "foiltextures" key, so
			// each premium emblem adds three paths, and drawing the same emblem twice before an
			// unload adds them twice.
			loadPath.Add (Cute.Toolbox.ResourcesManager.GetAssetTypePath ("foiltextures", Cute.ResourcesManager.AssetLoadPathType.FoilTextures, false));
		}

		/// <summary>
		/// Shared by every async premium load of this instance and emptied only by
		/// UnloadEmblemResources, so each load request passes all paths gathered since the last
		/// unload.
		/// </summary>
		private List<string> loadPathList = new List<string>();

		/// <summary>
		/// 称号リソースをアンロードする
		/// </summary>
		public void UnloadEmblemResources()
		{
			// The guard skips RemoveAssetGroup when nothing was queued since the last unload.
			if(loadPathList.Count > 0){
				Cute.Toolbox.ResourcesManager.RemoveAssetGroup(loadPathList);
				// Clearing after removal lets the next premium load start from an empty list.
				loadPathList.Clear();
			}
		}
	}
}

/// <summary>
/// Lets a held EmblemMgr answer SetEmblemTextureOrMaterial as the static one does
/// (Data.Master.EmblemMgr.SetEmblemTextureOrMaterial(...)).
/// </summary>
public static class EmblemMgrExtension
{
	/// <summary>
	/// Forwards to the receiver's own SetTextureOrMaterial, so paths go to that manager's
	/// loadPathList rather than Data.Master's.
	/// </summary>
	public static void SetEmblemTextureOrMaterial(this Wizard.EmblemMgr self, UITexture uiTexture, long emblem_id, Wizard.PlayerStaticData.EmblemTexSize emblem_size, UnityEngine.Texture texture = null)
	{
		self.SetTextureOrMaterial(uiTexture, emblem_id, emblem_size, texture);
	}
}
