/*
 * Keeps the degree list, resolves an ID with a fallback to the default degree, and draws a degree
 * onto a UITexture. Premium degrees use a material that holds the texture and a mask. When that
 * material is not yet loadable, its paths join the shared loadPathList and an async group load
 * applies it later. UnloadDegreeResources releases that list.
 */
using System.Collections.Generic;
using Wizard.MasterData;
using UnityEngine;

namespace Wizard
{
	public class DegreeMgr
	{
		private List<Degree> _list = new List<Degree> ();

		public void Add (Degree degree)
		{
			_list.Add (degree);
		}

		public List<Degree> GetList ()
		{
			return _list;
		}

		public bool IsContainsInMaster (int id)
		{
			// Unlike Get, this reports absence instead of falling back to the default.
			return _list.Find (x => x._id == id) != null;
		}

		public Degree Get (int id)
		{
			Degree d = _list.Find (x => x._id == id);

			// An ID missing from the list resolves to the degree named by DefaultDegreeId.
			if (d == null) {
				d = Get (Data.Load.data.DefaultDegreeId);
			}

			// A degree that exists but is not enabled in the current language is also swapped for
			// the default.
			if (d != null && !d.IsEnableInCurrentLanguage) {
				d = Get (Data.Load.data.DefaultDegreeId);
			}

			return d;
		}

		public string GetResourcePath (int id)
		{
			// Because Get falls back, an unknown ID gives the default degree's path.
			return Get (id)._path;
		}

		public void Acquired (int id)
		{
			Get (id).Acquired ();
		}
	
		public void UnsetNew (int id)
		{
			Get (id).UnsetNew ();
		}

		public void SetNew (int id)
		{
			Get (id).SetNew ();
		}

		public bool IsPremium(int id)
		{
			return Get (id).IsPremium;
		}

		/// <summary>
		/// A passed texture is used as is, and no size-based load happens. Premium titles may
		/// finish later, inside the async load callback.
		/// </summary>
		/// <summary>
		/// The master's Degree on a texture, for callers that name the class
		/// (DegreeMgr.SetDegreeTextureOrMaterial); held managers call it as before, through
		/// DegreeMgrExtension.
		/// </summary>
		public static void SetDegreeTextureOrMaterial (UITexture uiTexture, int degree_id, PlayerStaticData.DegreeTexSize degree_size, Texture texture = null)
		{
			// Goes through Data.Master's instance, so paths for async loads land in that
			// instance's loadPathList.
			Data.Master.DegreeMgr.SetTextureOrMaterial(uiTexture, degree_id, degree_size, texture);
		}

		public void SetTextureOrMaterial (UITexture uiTexture, int degree_id, PlayerStaticData.DegreeTexSize degree_size, Texture texture = null)
		{
			Texture mainTexture;

			//テクスチャが渡されていれば優先する
			if (texture != null) {
				mainTexture = texture;
			} else {
				// Only size S picks the small asset; every other size loads the medium one.
				mainTexture = (degree_size == PlayerStaticData.DegreeTexSize.S) ?
					Cute.Toolbox.ResourcesManager.LoadObject<Texture> (Cute.Toolbox.ResourcesManager.GetAssetTypePath (degree_id.ToString (), Cute.ResourcesManager.AssetLoadPathType.Degree_S)):
					Cute.Toolbox.ResourcesManager.LoadObject<Texture> (Cute.Toolbox.ResourcesManager.GetAssetTypePath (degree_id.ToString (), Cute.ResourcesManager.AssetLoadPathType.Degree_M));
			}

			//プレミアムの学位ならマテリアルも合成する
			if (IsPremium(degree_id)) {

				//マテリアルがなければ読み込み、渡されたテクスチャも使うので、コールバックを使う
				if(Cute.Toolbox.ResourcesManager.LoadObject<Material> (Cute.Toolbox.ResourcesManager.GetAssetTypePath (degree_id.ToString (), Cute.ResourcesManager.AssetLoadPathType.DegreeMaterial)) == null){

					//非同期で読み込む物をloadPathListに追加する
					this.AddDegreePremirePath (ref loadPathList, degree_id);

					//必要なマテリアルを追加で読み込み
					Cute.Toolbox.ResourcesManager.StartCoroutine_LoadAssetGroupAsync (loadPathList,
						() => {
							// Runs once the group load completes, using the main texture chosen
							// before the load began.
							SetDegreeMaterial (uiTexture, degree_id, mainTexture);
						}
					);
				}else{
					// The material already loads, so it is applied at once with no async step.
					SetDegreeMaterial (uiTexture, degree_id, mainTexture);
				}
			} else {
				uiTexture.mainTexture = mainTexture;
				// Clearing the material drops any premium material left on this UITexture by an
				// earlier degree.
				uiTexture.material = null;
			}
		}

		//マテリアル、マスクスなどからマテリアルを生成する
		private void SetDegreeMaterial(UITexture uiTexture, int degree_id, Texture mainTexture){

			// The texture is shown through the material's _MainTex instead of the widget's
			// mainTexture.
			uiTexture.mainTexture = null;
			uiTexture.material = Cute.Toolbox.ResourcesManager.LoadObject<Material> (Cute.Toolbox.ResourcesManager.GetAssetTypePath (degree_id.ToString (), Cute.ResourcesManager.AssetLoadPathType.DegreeMaterial));
			uiTexture.material.SetTexture ("_MainTex", mainTexture);

			Texture motif = Cute.Toolbox.ResourcesManager.LoadObject<Texture> (Cute.Toolbox.ResourcesManager.GetAssetTypePath (degree_id.ToString (), Cute.ResourcesManager.AssetLoadPathType.DegreeMask));
			uiTexture.material.SetTexture ("_MaskTex", motif);
		}

		public void AddDegreePremirePath(ref List<string> loadPath, int degree_id)
		{
			loadPath.Add (Cute.Toolbox.ResourcesManager.GetAssetTypePath (degree_id.ToString (), Cute.ResourcesManager.AssetLoadPathType.DegreeMaterial, false));
			// Each premium degree adds two paths, material then mask; drawing the same degree
			// twice before an unload adds them twice.
			loadPath.Add (Cute.Toolbox.ResourcesManager.GetAssetTypePath (degree_id.ToString (), Cute.ResourcesManager.AssetLoadPathType.DegreeMask, false));
		}

		/// <summary>
		/// Shared by every async premium load of this instance and emptied only by
		/// UnloadDegreeResources, so each load request passes all paths gathered since the last
		/// unload.
		/// </summary>
		private List<string> loadPathList = new List<string>();

		/// <summary>
		/// 学位リソースをアンロードする
		/// </summary>
		public void UnloadDegreeResources()
		{
			Cute.Toolbox.ResourcesManager.RemoveAssetGroup(loadPathList);
			// Clearing after removal lets the next premium load start from an empty list.
			loadPathList.Clear();
		}
	}
}

/// <summary>
/// Lets a held DegreeMgr answer SetDegreeTextureOrMaterial as the static one does
/// (Data.Master.DegreeMgr.SetDegreeTextureOrMaterial(...)).
/// </summary>
public static class DegreeMgrExtension
{
	/// <summary>
	/// Forwards to the receiver's own SetTextureOrMaterial, so paths go to that manager's
	/// loadPathList rather than Data.Master's.
	/// </summary>
	public static void SetDegreeTextureOrMaterial(this Wizard.DegreeMgr self, UITexture uiTexture, int degree_id, Wizard.PlayerStaticData.DegreeTexSize degree_size, UnityEngine.Texture texture = null)
	{
		self.SetTextureOrMaterial(uiTexture, degree_id, degree_size, texture);
	}
}
