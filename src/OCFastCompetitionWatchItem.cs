/*
 * Fills one room cell of the watch list from an OCFastCompetitionRoom. It shows the viewer count,
 * the badges, the owner's name and images, and whether the room is open or watch-only. Its button
 * passes the room to the watch screen's detail popup.
 */
using UnityEngine;
using Cute;
using static Cute.Toolbox;
using Wizard;

public class OCFastCompetitionWatchItem : MonoBehaviour
{
    public UILabel TxtPeopleNum;//观看人数
    public UIGrid GridStatus;
    public GameObject ObjBo;
    public GameObject ObjHuo;
    public GameObject ObjYou;
    public UILabel TxtName;
    public UITexture TexSkin;
    public UITexture TexEmblem;
    public UITexture TexRank;
    public GameObject ObjAdd;//可添加
    public GameObject ObjWatch;//只可观看


    public GameObject Btn;//添加并观看or观看

    public UISprite format;

    /// <summary>
    /// Counts below 10000 are printed as they are. Larger counts print the whole ten-thousands, one
    /// thousands digit when it is not zero, and the Nt_Shop_019 suffix. For example, 12345 gives 1
    /// and 2345 / 1000 = 2, so "1.2" plus the suffix; 20500 gives "2" plus the suffix.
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

    /// <summary>
    /// 初始化玩家房间cell
    /// </summary>
    public void UpdateUI(OCFastCompetitionWatchUI mainScript, OCFastCompetitionRoom info)
    {
        int clickTime = info.click_time;
        TxtPeopleNum.text = GetNumberForChs(clickTime);

        if (info.is_offcial) ObjBo.SetActive(true);
        else ObjBo.SetActive(false);

        if (info.click_time >= 100 && info.can_popular) ObjHuo.SetActive(true);
        else ObjHuo.SetActive(false);

        if (info.friend_num > 0) ObjYou.SetActive(true);
        else ObjYou.SetActive(false);

        // Repositions the grid after the badges are toggled so that hidden badges leave no gap.
        GridStatus.Reposition();

        TxtName.text = string.IsNullOrEmpty(info.owner_info.UserName) ? info.name : info.owner_info.UserName;


        this.TexSkin.mainTexture = mainScript.GetTexture(Cute.Toolbox.ResourcesManager.GetAssetTypePath(info.owner_info.skin_id.ToString(), Cute.ResourcesManager.AssetLoadPathType.ClassCharaSkinThumbnail));
        Data.Master.EmblemMgr.SetEmblemTextureOrMaterial(TexEmblem, info.owner_info.UserEmblemID, PlayerStaticData.EmblemTexSize.S);
        // The rank is padded to two digits for the icon path; for example, 5 becomes "05".
        TexRank.mainTexture = mainScript.GetTexture(Cute.Toolbox.ResourcesManager.GetAssetTypePath(info.owner_info.Rank.ToString("00"), Cute.ResourcesManager.AssetLoadPathType.RankIcon_S));

        // Only a standby room shows the add marker; any other state is watch-only.
        if (info.state == OCFastCompetitionManager.RoomStateType.Standby)
        {
            ObjAdd.SetActive(true);
            ObjWatch.SetActive(false);
        }
        else
        {
            ObjAdd.SetActive(false);
            ObjWatch.SetActive(true);
        }

        UIEventListener.Get(Btn).onClick = delegate (GameObject a) {

            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            mainScript.OnClickDetailPopup(info);
        };

        format.spriteName = OCFastCompetitionManager.GetInstance().getDeckFormatSpriteName(info.deck_format);
    }
}
