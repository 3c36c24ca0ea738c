/*
 * Fills the room detail popup. Room-wide settings (name, owner, friend guests, player count, rule,
 * watch limit and password) come from the static OCFastCompetitionRoomDetail.CurRoomDetail. Viewer
 * count, badges, deck format and the comment setting come from the list entry passed in, so
 * CurRoomDetail must already hold this room when UpdateUI runs.
 */
using UnityEngine;
using Cute;
using static Cute.Toolbox;
using Wizard;

using System.Collections.Generic;

public class OCFastCompetitionWatchPopup : UIBase
{
    public UILabel TxtFriendName;//房主好友名
    public UILabel TxtFriendNum;//房间好友数

    public UILabel TxtRoomDes;//房间名称

    public UILabel TxtPeopleNum;//当前人数
    public UIGrid GridStatus;

    public GameObject ObjBo;
    public GameObject ObjHuo;
    public GameObject ObjYou;

    public UITexture TexSkin;
    public UITexture TexEmblem;
    public UITexture TexRank;

    public UILabel TxtOwnerName;//房主名
    public UILabel TxtParticipantNum;//几人战
    public UILabel TxtDeckformat;//赛制
    [SerializeField]
    private UISprite m_DeckFormatIcon;
    [SerializeField]
    private UISprite m_DeckFormatDecorationIcon;

    public UILabel TxtWinType;//获胜条件
    public UILabel TxtDanmu;//弹幕
    public UILabel TxtWatchType;//观看限制

    public UILabel TxtPassword;//密码状态
    public GameObject ObjPasswordIcon;//密码锁状态

    /// <summary>
    /// Indexed by watch_type cast to int, so only values 0 to 2 have text; it is filled in Awake.
    /// </summary>
    private List<string> watchTypeList;//=  {“无观看限制”，”允许房间内、好友观看”, “仅允许房间内玩家观看”}


    void Awake()
    {
        watchTypeList = new List<string> { Wizard.Data.SystemText.Get("Nt_Offline_041"), Wizard.Data.SystemText.Get("Nt_Offline_040"), Wizard.Data.SystemText.Get("Nt_Offline_039") };
    }



    /// <summary>
    /// Follows the same rule as the watch list cell: counts below 10000 as they are, otherwise the
    /// ten-thousands with one thousands digit and the Nt_Shop_019 suffix. For example, 34567 gives
    /// "3.4" plus the suffix.
    /// </summary>
    private string GetNumberForChs(int num)
    {
        int _count = 10000;//多少显示为万
        string _value = "";
        if (num < _count)
        {
            _value = num.ToString();

        }
        else
        {
            _value = (num / _count).ToString();
            int _mark = num % _count / 1000;
            if (_mark > 0)
            {
                _value = _value + "." + _mark.ToString()[0];
            }
            _value += Data.SystemText.Get("Nt_Shop_019");
        }
        return _value;
    }


    public void UpdateUI(OCFastCompetitionWatchUI mainScript, OCFastCompetitionRoom room_info)
    {
        var room = OCFastCompetitionRoomDetail.CurRoomDetail;
        var _owner_info = room.owner_info;
        var memberList = room.players;
        var guestList = room.friend_players;


        //guestNum
        TxtFriendName.text = guestList.Count > 0 ? guestList[0].UserName : "";
        // Like the friend name above it, the friend count label stays empty when there are no
        // friend guests.
        TxtFriendNum.text = guestList.Count > 0 ? Data.SystemText.Get("Nt_Offline_056", new string[] { guestList.Count.ToString() }) : "";

        TxtRoomDes.text = room.name;

        int clickTime = room_info.click_time;
        TxtPeopleNum.text = GetNumberForChs(clickTime);

        if (room_info.is_offcial) ObjBo.SetActive(true);
        else ObjBo.SetActive(false);

        // The hot badge needs at least 100 clicks and can_popular; the Reposition below closes the
        // gaps left by hidden badges.
        if (room_info.click_time >= 100 && room_info.can_popular) ObjHuo.SetActive(true);
        else ObjHuo.SetActive(false);

        if (room_info.friend_num > 0) ObjYou.SetActive(true);
        else ObjYou.SetActive(false);

        GridStatus.Reposition();

        // Skin and rank images load through the watch screen's GetTexture; the rank is padded to
        // two digits, so 5 becomes "05".
        this.TexSkin.mainTexture = mainScript.GetTexture(Cute.Toolbox.ResourcesManager.GetAssetTypePath(_owner_info.skin_id.ToString(), Cute.ResourcesManager.AssetLoadPathType.ClassCharaSkinThumbnail));
        Data.Master.EmblemMgr.SetEmblemTextureOrMaterial(TexEmblem, room.owner_info.UserEmblemID, PlayerStaticData.EmblemTexSize.S);
        TexRank.mainTexture = mainScript.GetTexture(Cute.Toolbox.ResourcesManager.GetAssetTypePath(_owner_info.Rank.ToString("00"), Cute.ResourcesManager.AssetLoadPathType.RankIcon_S));



        if (!string.IsNullOrEmpty(_owner_info.UserName)) this.TxtOwnerName.text = _owner_info.UserName;
        else this.TxtOwnerName.text = Data.SystemText.Get("Nt_Offline_230");//玩家名


        this.TxtParticipantNum.text = room.max_player_num.ToString();
        this.TxtDeckformat.text = Wizard.FormatBehaviorManager.GetFormatName(room_info.deck_format);
        m_DeckFormatIcon.spriteName = OCFastCompetitionManager.GetInstance().getDeckFormatSpriteName(room_info.deck_format);
        // Rotation gets its own decoration colour; every other format uses the unlimited colour.
        m_DeckFormatDecorationIcon.color = room_info.deck_format == Format.Rotation ? Global.FORMAT_COLOR_ROTATION_NT : Global.FORMAT_COLOR_UNLIMITED_NT;

        // The win condition text comes from the detail's room_type, not from the list entry.
        this.TxtWinType.text = OCFastCompetitionManager.GetInstance().getRuleTypeStrByType(room.room_type);

        if (room_info.can_comment)
            this.TxtDanmu.text = Data.SystemText.Get("Nt_Offline_013");
        else
            this.TxtDanmu.text = Data.SystemText.Get("Nt_Offline_014");

        this.TxtWatchType.text = watchTypeList[(int)room.watch_type];

        // The password label and the lock icon both follow has_passwd.
        if (room.has_passwd)
        {
            TxtPassword.text = Data.SystemText.Get("Nt_Offline_066");
            ObjPasswordIcon.SetActive(true);
        }
        else
        {
            TxtPassword.text = Data.SystemText.Get("Nt_Offline_067");
            ObjPasswordIcon.SetActive(false);
        }
    }




}
