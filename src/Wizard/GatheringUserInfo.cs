/*
 * User info for gathering members. It can be built from raw fields, a room match player, JSON or a
 * friend entry, and every constructor passes straight through to the base class. The texture
 * overrides look up the small emblem, rank, degree and country icons: each builds a path through
 * the resources manager with its last argument true, then loads it. GetUserAssetPathList builds
 * the same paths with that argument false and returns them as a list.
 */
using UnityEngine;
using System.Collections.Generic;

using Cute;

namespace Wizard
{
	/// <summary>
	/// 集会に用いるユーザー情報クラス
	/// </summary>
	public class GatheringUserInfo : UserInfoBase
	{
		/// <summary>
		/// No constructor here sets this, so it stays false until a caller assigns it.
		/// </summary>
		public bool IsOwner { get; set; }

		public GatheringUserInfo(
			int viewerId,
			string name,
			long emblemId,
			string country,
			int rank,
			int degreeId,
			bool isFriend,
            int ntHonourId
		) : base(
			viewerId,
			name,
			emblemId,
			country,
			rank,
			degreeId,
			isFriend,
            ntHonourId
		)
		{
		}

		public GatheringUserInfo(RoomMatch.Player player) : base(player)
        {
        }

		public GatheringUserInfo(LitJson.JsonData json) : base(json)
        {
        }

		public GatheringUserInfo(UserFriend friend) : base(friend)
        {
        }

		public override Texture GetUserEmblemTexture()
		{
			var path = Toolbox.ResourcesManager.GetAssetTypePath(EmblemId.ToString(), ResourcesManager.AssetLoadPathType.Emblem_S, true);
			return Toolbox.ResourcesManager.LoadObject<Texture>(path, true, false);
		}

		public override Texture GetUserRankTexture()
		{
			// The rank is padded to two digits to form the asset name, e.g. rank 5 becomes "05".
			var path = Toolbox.ResourcesManager.GetAssetTypePath(Rank.ToString("00"), ResourcesManager.AssetLoadPathType.RankIcon_S, true);
			return Toolbox.ResourcesManager.LoadObject<Texture>(path, true, false);
		}

		public override Texture GetUserDegreeTexture()
		{
			var path = Toolbox.ResourcesManager.GetAssetTypePath(DegreeId.ToString(), ResourcesManager.AssetLoadPathType.Degree_S, true);
			return Toolbox.ResourcesManager.LoadObject<Texture>(path, true, false);

		}

		public override Texture GetUserCountryTexture()
		{
			string countryCode = CountryCode;
			// Without a country code no asset is looked up and the caller gets null.
			if (string.IsNullOrEmpty(countryCode))
			{
				return null;
			}

			string path = Toolbox.ResourcesManager.GetAssetTypePath(countryCode, ResourcesManager.AssetLoadPathType.Country_S, true);
			return Toolbox.ResourcesManager.LoadObject<Texture>(path, true, false);

		}

		/// <summary>
		/// ユーザーエンブレム関連のパスを取得
		/// </summary>
		/// <returns>パスのリスト</returns>
		public override List<string> GetUserAssetPathList()
		{
			List<string> assetPathList = new List<string>();
			string path = Toolbox.ResourcesManager.GetAssetTypePath(EmblemId.ToString(), ResourcesManager.AssetLoadPathType.Emblem_S, false);
			assetPathList.Add(path);

			path = Toolbox.ResourcesManager.GetAssetTypePath(Rank.ToString("00"), ResourcesManager.AssetLoadPathType.RankIcon_S, false);
			assetPathList.Add(path);

			path = Toolbox.ResourcesManager.GetAssetTypePath(DegreeId.ToString(), ResourcesManager.AssetLoadPathType.Degree_S, false);
			assetPathList.Add(path);

			// The country path is added only when a code exists, so the list holds three or four
			// paths.
			if (string.IsNullOrEmpty(CountryCode) == false)
			{
				path = Toolbox.ResourcesManager.GetAssetTypePath(CountryCode, ResourcesManager.AssetLoadPathType.Country_S, false);
				assetPathList.Add(path);
			}
			return assetPathList;
		}
	}

}
