/*
 * Fills one row of a recruit-candidate list from an FRPlayerInfo. It sets the name, an "ago" login
 * time, the emblem and the rank icon, and shows either a "sent" label or a clickable recruit
 * button. Init is the only entry point and does all of this in a single call.
 */
using UnityEngine;
using System;
using Wizard;

public class NtFriendRecruitItem : MonoBehaviour
{
	/// <summary>
	/// エンブレムテクスチャー
	/// </summary>
	[SerializeField]
	private UITexture emblemTex;

	/// <summary>
	/// ランクテクスチャー
	/// </summary>
	[SerializeField]
	private UITexture rankTex;

	/// <summary>
	/// 協力者名
	/// </summary>
	[SerializeField]
	private UILabel friendName;

	/// <summary>
	/// ログイン時間
	/// </summary>
	[SerializeField]
	private UILabel timeText;

	/// <summary>
	/// 送られた
	/// </summary>
	[SerializeField]
	private UILabel SendText;

	/// <summary>
	/// 招待ボタン
	/// </summary>
	[SerializeField]
	private GameObject recruitBtn;

	/// <summary>
	/// 初期設定
	/// </summary>
	/// <param name="in_PlayerData"></param>
	public void Init(NtFriendRecruitActivityInfo.FRPlayerInfo in_PlayerData, Action<string, int> recruit_callback)
	{
		// The row counts as already invited when PlayerPrefs holds, under a key made from the
		// candidate's ViewerId, a value equal to the current user's viewer ID. The default 0 means
		// there is no record. In that case the button is hidden and no click handler is attached.
		if(PlayerPrefs.GetInt(in_PlayerData.ViewerId.ToString(), 0) == PlayerStaticData.UserViewerID)
		{
			MonoUtils.SetActive(SendText, true);
			recruitBtn.SetActive(false);
		}
		else
		{
			// Otherwise a click hands the candidate's name and ViewerId to the caller's callback.
			// SendText is not touched on this path.
			UIEventListener.Get( recruitBtn ).onClick = ( go ) => 
			{
				recruit_callback( in_PlayerData.Name, in_PlayerData.ViewerId);
			};
		}

		// 名前を設定
		this.friendName.text = in_PlayerData.Name;

		// ログイン時間 (ログイン済み).
		this.timeText.text = Data.SystemText.Get("OtherFriend_0007") + " " + ConvertTime.DateTimeToAgoText(in_PlayerData.LoginTime.ToLocalTime());

		// テクスチャ切替に使うファイル名へ変換
		string fileRankIcon = Cute.Toolbox.ResourcesManager.GetAssetTypePath(
			in_PlayerData.Rank.ToString("00"),
			Cute.ResourcesManager.AssetLoadPathType.RankIcon_S,
			inAddPath: true
		);

		// エンブレムも設定
		Data.Master.EmblemMgr.SetEmblemTextureOrMaterial(
			emblemTex,
			in_PlayerData.EmblemId,
			PlayerStaticData.EmblemTexSize.S
		);

		// ランクアイコンを設定.
		this.rankTex.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(fileRankIcon, true);
	}
}
