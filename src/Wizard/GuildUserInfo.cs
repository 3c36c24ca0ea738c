/*
 * Guild-member user info that resolves small-size emblem, rank, degree and country assets through
 * the resource manager. GetUserAssetPathList lists the paths that GuildUserListPlate waits for
 * before it applies textures, and adds material and mask paths for premium emblems and degrees.
 * The texture getters rebuild the same small-size paths and load a Texture from each.
 */
using Cute;
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using Wizard.RoomMatch;

namespace Wizard
{
	public class GuildUserInfo : UserInfoBase
	{
		public GuildUserInfo(int viewerId, string name, long emblemId, string country, int rank, int degreeId, bool isFriend, int ntHonourId) : 
			base(viewerId, name, emblemId, country, rank, degreeId, isFriend, ntHonourId) { }
		public GuildUserInfo(JsonData json) : base(json) { }
		public GuildUserInfo(Player player) : base(player) { }

		/// <summary>
		/// Rank is formatted with "00", so rank 7 becomes "07", matching GetUserRankTexture.
		/// Country is skipped when the code is null or empty, matching the getter's null return.
		/// Each premium check adds two paths, so the list holds 3 to 8 entries.
		/// </summary>
		public override List<string> GetUserAssetPathList()
		{
			var loadList = new List<string>();

			var path = Toolbox.ResourcesManager.GetAssetTypePath(EmblemId.ToString(), Cute.ResourcesManager.AssetLoadPathType.Emblem_S, false);
			loadList.Add(path);
			path = Toolbox.ResourcesManager.GetAssetTypePath(Rank.ToString("00"), Cute.ResourcesManager.AssetLoadPathType.RankIcon_S, false);
			loadList.Add(path);
			path = Toolbox.ResourcesManager.GetAssetTypePath(DegreeId.ToString(), Cute.ResourcesManager.AssetLoadPathType.Degree_S, false);
			loadList.Add(path);
			if(!string.IsNullOrEmpty(CountryCode))
			{
				path = Toolbox.ResourcesManager.GetAssetTypePath(CountryCode, Cute.ResourcesManager.AssetLoadPathType.Country_S, false);
				loadList.Add(path);
			}

			if (Data.Master.EmblemMgr.IsPremium(EmblemId))
			{
				loadList.Add(Toolbox.ResourcesManager.GetAssetTypePath(EmblemId.ToString(), Cute.ResourcesManager.AssetLoadPathType.EmblemMaterial, false));
				loadList.Add(Toolbox.ResourcesManager.GetAssetTypePath(EmblemId.ToString(), Cute.ResourcesManager.AssetLoadPathType.EmblemMask, false));
			}
			if (Data.Master.DegreeMgr.IsPremium(DegreeId))
			{
				loadList.Add(Toolbox.ResourcesManager.GetAssetTypePath(DegreeId.ToString(), Cute.ResourcesManager.AssetLoadPathType.DegreeMaterial, false));
				loadList.Add(Toolbox.ResourcesManager.GetAssetTypePath(DegreeId.ToString(), Cute.ResourcesManager.AssetLoadPathType.DegreeMask, false));
			}

			return loadList;
		}

		public override Texture GetUserEmblemTexture()
		{
			var path = Cute.Toolbox.ResourcesManager.GetAssetTypePath(EmblemId.ToString(), ResourcesManager.AssetLoadPathType.Emblem_S);
			return Cute.Toolbox.ResourcesManager.LoadObject<Texture>(path);
		}

		public override Texture GetUserRankTexture()
		{
			var path = Cute.Toolbox.ResourcesManager.GetAssetTypePath(Rank.ToString("00"), ResourcesManager.AssetLoadPathType.RankIcon_S);
			return Cute.Toolbox.ResourcesManager.LoadObject<Texture>(path);
		}

		public override Texture GetUserDegreeTexture()
		{
			var path = Cute.Toolbox.ResourcesManager.GetAssetTypePath(DegreeId.ToString(), ResourcesManager.AssetLoadPathType.Degree_S);
			return Cute.Toolbox.ResourcesManager.LoadObject<Texture>(path);
		}

		/// <summary>
		/// A null or empty country code returns null instead of building a path.
		/// </summary>
		public override Texture GetUserCountryTexture()
		{
			if (string.IsNullOrEmpty(CountryCode))
				return null;

			var path = Cute.Toolbox.ResourcesManager.GetAssetTypePath(CountryCode, ResourcesManager.AssetLoadPathType.Country_S);
			return Cute.Toolbox.ResourcesManager.LoadObject<Texture>(path);
		}
	}
}
