/*
 * Shows a friend's profile. SetPlayerData stores the player and a shared list of asset paths, sets
 * the name, hides the country icon and starts SetPlayerImage. That coroutine clears the emblem,
 * degree, rank and country textures. It then polls the list every frame until each needed path
 * appears, and then applies the textures. Whatever loads the assets fills the list, so loading and
 * display meet only through that list.
 */
using Cute;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static Wizard.UIFriend.Friend;

namespace Wizard.UIFriend
{
	/// <summary>
	/// フレンド情報代表UI.
	/// </summary>
	public class FriendDataBase : UIBase
	{
		/// <summary> 共通テキストラベル情報 </summary>
		[SerializeField]
		protected LabelInfo [] StaticTextLabel;

		/// <summary> エンブレム用テクスチャ </summary>
		[SerializeField]
		protected UITexture EmblemTex;

		/// <summary> 称号用テクスチャ </summary>
		[SerializeField]
		protected UITexture DegreeTex;

		/// <summary> ランク用テクスチャ </summary>
		[SerializeField]
		protected UITexture RankTex;

		/// <summary> 国別 </summary>
		[SerializeField]
		protected UITexture CountryTex;

		/// <summary> フレンド名前 </summary>
		[SerializeField]
		protected UILabel FriendName;

		/// <summary> プレイヤーデータ </summary>
		protected PlayerData PlayerData;

		/// <summary> ロードするファイルリスト </summary>
		protected List<string> LoadFileList;

		/// <summary>
		/// プレイヤーデータを設定処理
		/// </summary>
		/// <param name="in_PlayerData"></param>
		/// <param name="in_LoadList"></param>
		public virtual void SetPlayerData(PlayerData in_PlayerData, List<string> in_LoadList)
		{
			// Both fields are assigned before the coroutine starts, because its loop reads them to
			// detect a newer player and to check for loaded paths.
			this.PlayerData = in_PlayerData;
			this.LoadFileList = in_LoadList;

			// Unity runs the coroutine up to its first yield at once, so the textures are already
			// cleared when this call returns.
			StartCoroutine(this.SetPlayerImage(in_PlayerData));

			this.FriendName.text = this.PlayerData.Name;

			MonoUtils.SetActive(this.CountryTex, false);
		}

		// プレイヤー画像設定処理
		protected IEnumerator SetPlayerImage(PlayerData in_PlayerData)
		{
			this.EmblemTex.mainTexture = null;
			this.DegreeTex.mainTexture = null;
			this.RankTex.mainTexture = null;
			this.CountryTex.mainTexture = null;

			string country_file_name = null;
			string emblem_file_name = Cute.Toolbox.ResourcesManager.GetAssetTypePath(in_PlayerData.EmblemId.ToString(), Cute.ResourcesManager.AssetLoadPathType.Emblem_S, false);
			string degree_file_name = Cute.Toolbox.ResourcesManager.GetAssetTypePath(in_PlayerData.DegreeId.ToString(), Cute.ResourcesManager.AssetLoadPathType.Degree_S, false);
			// Rank is zero-padded to two digits, e.g. rank 5 becomes "05" in the path.
			string rank_file_name = Cute.Toolbox.ResourcesManager.GetAssetTypePath(in_PlayerData.Rank.ToString("00"), Cute.ResourcesManager.AssetLoadPathType.RankIcon_S, false);
			if (!string.IsNullOrEmpty(in_PlayerData.Country))
			{
				country_file_name = Cute.Toolbox.ResourcesManager.GetAssetTypePath(in_PlayerData.Country, Cute.ResourcesManager.AssetLoadPathType.Country_S, false);
			}

			while(true)
			{
				// Stops if SetPlayerData has since been called with a different viewer, so a slow
				// load never paints an older player's images.
				if (this.PlayerData.ViewerId != in_PlayerData.ViewerId)
				{
					yield break;
				}

				// Waits for the emblem, degree and rank paths, and for the country path only when
				// a country is set; if a path never appears, polling continues every frame.
				if (this.LoadFileList.Contains(emblem_file_name) &&
				    this.LoadFileList.Contains(degree_file_name) &&
				    this.LoadFileList.Contains(rank_file_name) &&
				       (string.IsNullOrEmpty(in_PlayerData.Country) || this.LoadFileList.Contains(country_file_name)))
				{
					break;
				}

				yield return null;
			}
            
			// The paths are built again with the flag set to true for the actual load, after the
			// wait matched against the false form.
			emblem_file_name = Cute.Toolbox.ResourcesManager.GetAssetTypePath(in_PlayerData.EmblemId.ToString(), Cute.ResourcesManager.AssetLoadPathType.Emblem_S, true);
			degree_file_name = Cute.Toolbox.ResourcesManager.GetAssetTypePath(in_PlayerData.DegreeId.ToString(), Cute.ResourcesManager.AssetLoadPathType.Degree_S, true);
			rank_file_name = Cute.Toolbox.ResourcesManager.GetAssetTypePath(in_PlayerData.Rank.ToString("00"), Cute.ResourcesManager.AssetLoadPathType.RankIcon_S, true);
			if (!string.IsNullOrEmpty(in_PlayerData.Country))
			{
				country_file_name = Cute.Toolbox.ResourcesManager.GetAssetTypePath(in_PlayerData.Country, Cute.ResourcesManager.AssetLoadPathType.Country_S, true);
			}
            
			Wizard.Data.Master.EmblemMgr.SetEmblemTextureOrMaterial(this.EmblemTex, in_PlayerData.EmblemId, PlayerStaticData.EmblemTexSize.S);
			Wizard.Data.Master.DegreeMgr.SetDegreeTextureOrMaterial(this.DegreeTex, in_PlayerData.DegreeId, PlayerStaticData.DegreeTexSize.S);

			this.RankTex.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(rank_file_name);

			// With no country, country_file_name stays null and the country texture stays cleared.
			if (!string.IsNullOrEmpty(country_file_name))
			{
				this.CountryTex.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(country_file_name);
			}
		}
	}
}
