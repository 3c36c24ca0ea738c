using System.Collections;
using System.Collections.Generic;
using Cute;
using UnityEngine;
using Zenvalor;
using Wizard;

#if UNITY_IPHONE
using CuteIOS;
#endif

//--------------------------------------------
// 2pickのシェア
//--------------------------------------------
public class NtShare2PickUI : MonoBehaviour
{
    [SerializeField]
    private UITexture TexProfileBg;
    [SerializeField]
    private UITexture TexProfile;
    [SerializeField]
    private UITexture TexQRCode;

    [SerializeField]
    private UITexture Tx_QR_Line_TOP;
    [SerializeField]
    private UITexture Tx_QR_Line_Bottom;

    [SerializeField]
    private UITexture Tx_Bg_Mask_TOP;
    [SerializeField]
    private UITexture Tx_Bg_Mask_Bottom;

    [SerializeField]
    private UITexture Tx_Win_Title;
    [SerializeField]
    private UISprite WinIcon;
    [SerializeField]
    private UILabel WinLabel;

    [SerializeField]
    private NguiObjs[] BattleOrbs;

    private int CardCount;
    private int _followerNum;
    private int _spellNum;
    private int _amuletNum;
    private int _maxCardNum;

	private const string IconNormalStr = "orb_empty";
	private const string IconWinStr = "orb_win";
	private const string IconLoseStr = "orb_lose";
	private const string TextWinStr = "2pick_win";
	private const string TextLoseStr = "2pick_lose";
	private const int MAX_BATTLE_COUNT = 5;

	private const int TITLE_LABEL = 0;
	private const int WIN_LABEL = 1;
	private const int LOSE_LABEL = 2;

	private const int WIN_EFFECT_OBJ = 0;
	private const int LOSE_EFFECT_OBJ = 1;

    private int win_rate;
    private string deck_name;
    private int clan;
    private int[] cardIds;
    private int skin;
    private int deck_code_type;
	private int battleWinCount;
    private int battleCnt;
    private int winningStreak = 0;

    public void Init()
    {
		clan = Data.TwoPickInfo.deckInfo.classId;
		skin = GameMgr.GetIns().GetDataMgr().GetCharaPrmByClassId(clan).skin_id;
		cardIds = Data.TwoPickInfo.deckInfo.cardIds;
		deck_code_type = 2;
		winningStreak = Data.TwoPickInfo.battleResult.winCount;
		battleCnt = Data.TwoPickInfo.battleResult.resultList.Count;
		battleWinCount = Data.TwoPickInfo.battleResult.winCount;
    }

    private int CalculateWinningStreak(List<bool> results)
    {
        int max = 0;
        int current = 0;
        for (int i = 0; i < results.Count; ++i)
        {
            if (results[i])
            {
                ++current;
                if (current >= max)
                {
                    max = current;
                }
            }
            else
            {
                current = 0;
            }
        }
        return max;
    }

    public void LoadResources(System.Action callback)
    {
		QRCodeMgr.GenerateFromDeckEdit(clan, deck_code_type, cardIds, (bool result, string filePath) => {
			string qr_path = result ? filePath : "";
			UIManager.GetInstance().StartCoroutine(Cute.Toolbox.ResourcesManager.LoadAssetGroupAsync(GetResourcePaths(), () => {
				UIManager.GetInstance().StartCoroutine(LoadQRCodeTexture(qr_path, () => {
					UpdateUI();
					callback.Call();
				}));
			}));
		});
    }

    private void UnloadResources()
    {
		Cute.Toolbox.ResourcesManager.RemoveAssetGroup(GetResourcePaths());
    }

    void OnDestroy()
    {
        UnloadResources();
    }

    private List<string> GetResourcePaths()
    {
        return new List<string>() {
			Cute.Toolbox.ResourcesManager.GetAssetTypePath("nt_share_arena_bg_0" + clan, ResourcesManager.AssetLoadPathType.NgShare, false),
			Cute.Toolbox.ResourcesManager.GetAssetTypePath(skin.ToString("00"), ResourcesManager.AssetLoadPathType.ClassCharaBase, false), 
			Cute.Toolbox.ResourcesManager.GetAssetTypePath("nt_share_deck_title_bg", ResourcesManager.AssetLoadPathType.NgShare, false),
			Cute.Toolbox.ResourcesManager.GetAssetTypePath("nt_share_deck_black_bg", ResourcesManager.AssetLoadPathType.NgShare, false),
			Cute.Toolbox.ResourcesManager.GetAssetTypePath("nt_share_arena_title_0" + winningStreak, ResourcesManager.AssetLoadPathType.NgShare, false),
		};
    }


    private void UpdateUI()
    {
		TexProfileBg.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(Cute.Toolbox.ResourcesManager.GetAssetTypePath("nt_share_arena_bg_0" + clan, ResourcesManager.AssetLoadPathType.NgShare, true));
		TexProfile.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(Cute.Toolbox.ResourcesManager.GetAssetTypePath(skin.ToString("00"), ResourcesManager.AssetLoadPathType.ClassCharaBase, true));
		Tx_QR_Line_TOP.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(Cute.Toolbox.ResourcesManager.GetAssetTypePath("nt_share_deck_title_bg", ResourcesManager.AssetLoadPathType.NgShare, true));
		Tx_QR_Line_Bottom.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(Cute.Toolbox.ResourcesManager.GetAssetTypePath("nt_share_deck_title_bg", ResourcesManager.AssetLoadPathType.NgShare, true));
		Tx_Bg_Mask_TOP.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(Cute.Toolbox.ResourcesManager.GetAssetTypePath("nt_share_deck_black_bg", ResourcesManager.AssetLoadPathType.NgShare, true));
		Tx_Bg_Mask_Bottom.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(Cute.Toolbox.ResourcesManager.GetAssetTypePath("nt_share_deck_black_bg", ResourcesManager.AssetLoadPathType.NgShare, true));
		Tx_Win_Title.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(Cute.Toolbox.ResourcesManager.GetAssetTypePath("nt_share_arena_title_0" + winningStreak, ResourcesManager.AssetLoadPathType.NgShare, true));

		if (Tx_Win_Title.mainTexture != null) {
			var tx = Tx_Win_Title.mainTexture;
			Tx_Win_Title.width = tx.width / 2;
			Tx_Win_Title.height = tx.height / 2;
		}

		SystemText textData = Data.SystemText;
		for (int i = 0; i < BattleOrbs.Length; i++)
        {
			BattleOrbs[i].labels[TITLE_LABEL].text = textData.Get("Common_0103", (i + 1).ToString());
		}

		for (int i = 0; i < MAX_BATTLE_COUNT; i++) {
			if (i < battleCnt) { // バトルあり
				BattleOrbs[i].labels[TITLE_LABEL].gameObject.SetActive(true);
				BattleOrbs[i].sprites[0].spriteName = Data.TwoPickInfo.battleResult.resultList[i] ? IconWinStr : IconLoseStr;
				if (Data.TwoPickInfo.battleResult.resultList[i]) {
					BattleOrbs[i].labels[WIN_LABEL].gameObject.SetActive(true);
					BattleOrbs[i].labels[LOSE_LABEL].gameObject.SetActive(false);
				}
				else {
					BattleOrbs[i].labels[WIN_LABEL].gameObject.SetActive(false);
					BattleOrbs[i].labels[LOSE_LABEL].gameObject.SetActive(true);
				}
			} else if (i > battleCnt) {
				BattleOrbs[i].labels[TITLE_LABEL].gameObject.SetActive(true);
				BattleOrbs[i].labels[WIN_LABEL].gameObject.SetActive(false);
				BattleOrbs[i].labels[LOSE_LABEL].gameObject.SetActive(false);
				BattleOrbs[i].sprites[0].spriteName = IconNormalStr;
			} else {
				BattleOrbs[i].labels[TITLE_LABEL].gameObject.SetActive(true);
				BattleOrbs[i].labels[WIN_LABEL].gameObject.SetActive(false);
				BattleOrbs[i].labels[LOSE_LABEL].gameObject.SetActive(false);
				BattleOrbs[i].sprites[0].spriteName = IconNormalStr;
			}
		}
		WinLabel.text = battleWinCount.ToString();
		WinLabel.gameObject.SetActive(false);
		if (battleWinCount > 0)
        {
            WinIcon.spriteName = "nt_arena_win_0" + battleWinCount;
        }
        else
        {
            WinIcon.spriteName = "arena_win";
        }

        if (WinIcon.GetAtlasSprite() != null)
        {
            int height = WinIcon.GetAtlasSprite().height;
            int width = WinIcon.GetAtlasSprite().width;
            height /= 2;
            width /= 2;
            WinIcon.width = width;
            WinIcon.height = height;
        }
    }
                    
	IEnumerator LoadQRCodeTexture(string path, System.Action callback)
    {
		Texture2D qr_code = null;
        if (!string.IsNullOrEmpty(path))
        {
			string url = "file:///" + path;
			using (WWW www = new WWW(url))
			{
                yield return www;
				if (www != null && string.IsNullOrEmpty(www.error))
				{
					qr_code = www.texture;
				}
            }
        }
		TexQRCode.mainTexture = qr_code;
		callback.Call();
	}
}
