/*
 * Displays one player card for friend recruitment: name, login time, emblem and rank icons, and
 * either accept/refuse buttons for a player who has not joined yet or a "sure" label with a send
 * button. SetPlayerData stores the data, the callbacks and a shared list of loaded asset names,
 * binds the buttons and calls RefreshData. Images are set by a coroutine that waits until both
 * asset names appear in that list. The coroutine is started from RefreshData when the card is
 * active and again from OnEnable, so a card enabled later still gets its images.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using static Cute.Toolbox;
using Wizard;

public class NtFriendRecruitPlayerItem : UIBase
{
    /// <summary>
    /// プレイヤーデータ
    /// </summary>
    private NtFriendRecruitActivityInfo.FRPlayerInfo _playerData;

    /// <summary>
    /// Each callback is assigned in SetPlayerData, replacing the previous one, and may be null; a
    /// click with a null callback does nothing.
    /// </summary>
    private event Action<NtFriendRecruitActivityInfo.FRPlayerInfo, NtFriendRecruitPlayerItem> _onAcceptCallBack;
    private event Action<NtFriendRecruitActivityInfo.FRPlayerInfo, NtFriendRecruitPlayerItem> _onRefuseCallBack;
    private event Action<NtFriendRecruitActivityInfo.FRPlayerInfo> _onSendCallBack;

    /// <summary>
    /// エンブレムテクスチャー
    /// </summary>
    [SerializeField]
    private UITexture EmblemTex;

    /// <summary>
    /// ランクテクスチャー
    /// </summary>
    [SerializeField]
    private UITexture RankTex;

    /// <summary>
    /// 協力者名
    /// </summary>
    [SerializeField]
    private UILabel FriendName;

    /// <summary>
    /// ログイン時間
    /// </summary>
    [SerializeField]
    private UILabel TimeText;


    /// <summary>
    /// 参加するボタン
    /// </summary>
    [SerializeField]
    private GameObject AcceptBt;

    /// <summary>
    /// 断るボタン
    /// </summary>
    [SerializeField]
    private GameObject RefuseBt;

    /// <summary>
    /// 送るボタン
    /// </summary>
    [SerializeField]
    private GameObject SendBt;

	/// <summary>協力者になっている</summary>
	[SerializeField]
	private UILabel	SureLabel;

    /// <summary>
    /// リソースハンドラーファイルリストを登録する.
    /// </summary>
    protected List<string> LoadFileList;

    /// <summary>
    /// プレイヤーデータ設定
    /// </summary>
    /// <param name="in_PlayerData"></param>
	public virtual void SetPlayerData(NtFriendRecruitActivityInfo.FRPlayerInfo in_PlayerData, List<string> in_LoadList, Action<NtFriendRecruitActivityInfo.FRPlayerInfo, NtFriendRecruitPlayerItem> onAcceptCallBack, Action<NtFriendRecruitActivityInfo.FRPlayerInfo, NtFriendRecruitPlayerItem> onRefuseCallBack, Action<NtFriendRecruitActivityInfo.FRPlayerInfo> onSendCallBack)
    {
        _onAcceptCallBack = onAcceptCallBack;
        _onRefuseCallBack = onRefuseCallBack;
        _onSendCallBack = onSendCallBack;
        // プレイヤーデータを保持する
        _playerData = in_PlayerData;

        // The list is kept as a reference, so names the loader adds later are seen by the waiting
        // image coroutine.
        LoadFileList = in_LoadList;

        // 承認イベントを登録
        UIEventListener.Get(AcceptBt).onClick = onClickAccept;
        // Handlers are assigned rather than added, so calling SetPlayerData again does not stack
        // clicks.
        UIEventListener.Get(RefuseBt).onClick = onClickRefuse;
        UIEventListener.Get(SendBt).onClick = onClickSend;

        // データに合わせて
        RefreshData();
    }

    /// <summary>
    /// Before the first SetPlayerData, _playerData is null and nothing starts. After it, enabling
    /// the card reloads the images.
    /// </summary>
    private void OnEnable()
    {
        if (_playerData != null)
        {
            StartCoroutine(SetPlayerImage(_playerData));
        }
    }

	public void RefreshData()
	{
		SystemText txt = Data.SystemText;

		// A coroutine cannot start on an inactive object, so an inactive card leaves the image
		// load to OnEnable.
		if( gameObject.activeInHierarchy )
		{
			StartCoroutine( SetPlayerImage( _playerData ) );
		}
			
        // 名前を設定
        this.FriendName.text = _playerData.Name;

        // ログイン時間 (ログイン済み).
        this.TimeText.text = txt.Get("OtherFriend_0007") + " " + ConvertTime.DateTimeToAgoText(_playerData.LoginTime.ToLocalTime());

        // 親は完全に制御するので、最初はすべて非表示と思っても置いて
        AcceptBt.SetActive( false );
        // All three buttons and the label are hidden first, so only the branch below decides what
        // shows.
        RefuseBt.SetActive( false );
        SendBt.SetActive( false );

        MonoUtils.SetActive( SureLabel, false );

        // 中味で表示を制御する.

        // 未加入か
        if( _playerData.IsSure	== false )
        {
        	// 受諾OK
            AcceptBt.SetActive( true );
            // A player who has not joined gets accept and refuse; a joined player gets the sure
            // label and the send button.
            RefuseBt.SetActive( true );
        }
        else
        {
			MonoUtils.SetActive( SureLabel, true );

            // 受諾後送る
            SendBt.SetActive( true );
        }
	}

    private void onClickAccept(GameObject go)
    {
        // コールバック.
        if (_onAcceptCallBack != null)
        {
            _onAcceptCallBack(_playerData, this);
        }
    }

    private void onClickRefuse(GameObject go)
    {
        // コールバック.
        if (_onRefuseCallBack != null)
        {
            _onRefuseCallBack(_playerData, this);
        }
    }

    private void onClickSend(GameObject go)
    {
        // コールバック.
        if (_onSendCallBack != null)
        {
            _onSendCallBack(_playerData);
        }
    }

    /// <summary>
    /// プレイヤーの画像を読み込む
    /// </summary>
    /// <param name="in_PlayerData"></param>
    /// <returns></returns>
    IEnumerator SetPlayerImage(NtFriendRecruitActivityInfo.FRPlayerInfo in_PlayerData)
    {
        // The textures are cleared so an earlier player's images do not show while the new ones
        // are awaited.
        EmblemTex.mainTexture = null;
        RankTex.mainTexture = null;

        // エンブレムも設定
        string emblem_file_name = Cute.Toolbox.ResourcesManager.GetAssetTypePath(
            in_PlayerData.EmblemId.ToString(),
            Cute.ResourcesManager.AssetLoadPathType.Emblem_S,
            inAddPath:false
        );

        // ランク
        string rank_file_name = Cute.Toolbox.ResourcesManager.GetAssetTypePath(
            in_PlayerData.Rank.ToString("00"),
            Cute.ResourcesManager.AssetLoadPathType.RankIcon_S,
            inAddPath: false
        );

        // The check runs once per frame. The names are built without the add-path flag to match
        // the entries in LoadFileList, and the loop exits only when both the emblem and the rank
        // file are present.
        while (true)
        {
            if (LoadFileList.Contains(emblem_file_name)
                && LoadFileList.Contains(rank_file_name))
            {
                // 確認したので抜けます。
                break;
            }

            yield return null;
        }

        // The rank name is rebuilt with the add-path flag, the form passed to LoadObject. Rank is
        // formatted to two digits, so 7 becomes "07".
        rank_file_name = Cute.Toolbox.ResourcesManager.GetAssetTypePath(
            in_PlayerData.Rank.ToString("00"),
            Cute.ResourcesManager.AssetLoadPathType.RankIcon_S,
            inAddPath: true
        );

        // エンブレムの設定
        Data.Master.EmblemMgr.SetEmblemTextureOrMaterial(EmblemTex, in_PlayerData.EmblemId,PlayerStaticData.EmblemTexSize.S);
        
        // ランクアイコンを設定.
        RankTex.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(rank_file_name, true);
    }
}
