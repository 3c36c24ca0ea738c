/*
 * Defines a user's shared profile (viewer id, name, emblem, country, rank, degree, honour and
 * friend flags) and four ways to fill it: explicit values, a JSON object, a Player or a
 * UserFriend. Subclasses supply the textures and asset paths used to display that profile. IsSelf
 * compares the stored viewer id with the logged-in player's.
 */
using System.Collections.Generic;
using LitJson;
using Wizard.RoomMatch;
using UnityEngine;

namespace Wizard {
	public abstract class UserInfoBase {
		public int ViewerId { get; private set; }

		public string Name { get; private set; }
		public long EmblemId { get; private set; }
		public string CountryCode { get; private set; }

		public int Rank { get; private set; }
		public int DegreeId { get; private set; }

		/// <summary>
		/// Nullable so that null can mean no friend information; the JSON constructor leaves
		/// IsFriend null when is_friend is absent, and only it sets IsFriendRequestSending, so the
		/// other constructors leave that null.
		/// </summary>
		public bool? IsFriend { get; private set; }
		public bool? IsFriendRequestSending { get; private set; }

		public int NtHonourId { get; private set; }

		public bool IsSelf {
			get {
				return this.ViewerId == PlayerStaticData.UserViewerID;
			}
		}

		public UserInfoBase(int viewerId, string name, long emblemId, string country, int rank, int degreeId, bool isFriend, int ntHonourId) {
			this.ViewerId = viewerId;
			this.Name = name;
			this.EmblemId = emblemId;
			this.CountryCode = country;
			this.Rank = rank;
			this.DegreeId = degreeId;
			this.IsFriend = isFriend;
			this.NtHonourId = ntHonourId;
		}

		public UserInfoBase(JsonData json) {
			this.ViewerId = json["viewer_id"].ToInt();
			this.Name = json["name"].ToString();
			this.EmblemId = json["emblem_id"].ToLong();
			this.CountryCode = json["country_code"].ToString();
			this.Rank = json["rank"].ToInt();
			this.DegreeId = json["degree_id"].ToInt();

			// The friend flags are optional keys, checked before reading; honour_id below is read
			// without such a check.
			if (json.Keys.Contains("is_friend")) {
				this.IsFriend = json["is_friend"].ToBoolean();
			}

			if (json.Keys.Contains("is_friend_apply")) {
				this.IsFriendRequestSending = json["is_friend_apply"].ToBoolean();
			}

			this.NtHonourId = json["honour_id"].ToInt();
		}

		public UserInfoBase(Player player) {
			this.ViewerId = player.ViewerId;
			this.Name = player.Name;
			this.EmblemId = player.Emblem;
			this.CountryCode = player.Country;
			this.Rank = player.Rank;
			this.DegreeId = player.Degree;
			this.IsFriend = player.IsFriend;
			this.NtHonourId = player.NtHonour;
		}

		public UserInfoBase(UserFriend friend) {
			this.ViewerId = friend.viewerId;
			this.Name = friend.name;
			this.EmblemId = friend.emblemId;
			this.CountryCode = friend.countryCode;
			this.Rank = friend.rank;
			this.DegreeId = friend.degreeId;
			this.IsFriend = friend.IsFriend;
			this.NtHonourId = friend.NtHonourId;
		}

		/// <summary>
		/// Each subclass decides where these textures and asset paths come from.
		/// </summary>
		public abstract Texture GetUserEmblemTexture();
		public abstract Texture GetUserRankTexture();
		public abstract Texture GetUserDegreeTexture();
		public abstract Texture GetUserCountryTexture();

		public abstract List<string> GetUserAssetPathList();
	}
}
