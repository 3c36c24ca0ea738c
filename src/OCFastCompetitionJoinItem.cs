/*
 * Fills one invitation row with the inviter's emblem, rank, degree, name and ID, a deck format
 * icon, and a join button that enters that room. Textures are read synchronously; on the update
 * path OCFastCompetitionJoin loads these assets before calling this.
 */
using UnityEngine;
using Cute;
using Wizard;

public class OCFastCompetitionJoinItem : MonoBehaviour
{
    public UITexture TexHead;
    public UITexture TexRank;
    public UITexture TexDegree;
    public UILabel TxtName;
    public UILabel TxtDesc;
    public UILabel TxtUserID;
    public GameObject BtnJoin;

    public UISprite DeckFormatIcon;

    public void UpdateUI(OCFastCompetitionInvitor info)
    {
        var resMgr = Cute.Toolbox.ResourcesManager;

        //头像
        Wizard.Data.Master.EmblemMgr.SetEmblemTextureOrMaterial(TexHead, info.own_info.UserEmblemID, PlayerStaticData.EmblemTexSize.S);
        //等级
        string advantage_rank = resMgr.GetAssetTypePath(info.own_info.Rank.ToString("00"), ResourcesManager.AssetLoadPathType.RankIcon_S, true);
        TexRank.mainTexture = resMgr.LoadObject(advantage_rank, true) as Texture;
        //段位
        Wizard.Data.Master.DegreeMgr.SetDegreeTextureOrMaterial(TexDegree, info.own_info.Degree, PlayerStaticData.DegreeTexSize.S);

        // Falls back to the room name when the inviter has no user name.
        TxtName.text = string.IsNullOrEmpty(info.own_info.UserName) ? info.room_name : info.own_info.UserName;
        // A ViewerId of 0 shows no ID and a different description text.
        if (info.own_info.ViewerId == 0)
        {
            TxtUserID.text = "";

            TxtDesc.text = SystemText.Get("Nt_Offline_230");
        }
        else
        {
            TxtUserID.text = info.own_info.ViewerId.ToString();

            TxtDesc.text = SystemText.Get("Profile_0008");
        }

        // Replaces any earlier handler, so a reused row joins only the room it currently shows.
        UIEventListener.Get(BtnJoin).onClick = (GameObject o) =>
        {
            OCFastCompetitionManager.GetInstance().EnterOCFastRoom(info.room_id);
        };

        DeckFormatIcon.spriteName = OCFastCompetitionManager.GetInstance().getDeckFormatSpriteName(info.deck_format);
    }
}
