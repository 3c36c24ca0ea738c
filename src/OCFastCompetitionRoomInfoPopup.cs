/*
 * Fills the room information popup from the current OCFastCompetitionManager state: room name, id,
 * player limit, deck format, match rules, watch settings and the password display. It also shows a
 * QR code texture passed in by the caller. The copy button puts the displayed room id on the
 * clipboard and shows a confirmation dialog.
 */
using Cute;
using UnityEngine;
using Wizard;

public class OCFastCompetitionRoomInfoPopup : MonoBehaviour
{
    [SerializeField]
    private UILabel m_RoomDescription;
    [SerializeField]
    private UILabel m_RoomId;
    [SerializeField]
    private UILabel m_PlayerCount;
    [SerializeField]
    private UILabel m_DeckFormat;
    [SerializeField]
    private UISprite m_DeckFormatIcon;
    [SerializeField]
    private UISprite m_DeckFormatDecorationIcon;
    [SerializeField]
    private UILabel m_MatchRule;
    [SerializeField]
    private UILabel m_WatchTalk;
    [SerializeField]
    private UILabel m_WatchType;
    [SerializeField]
    private UILabel m_RoomPass;
    [SerializeField]
    private UISprite m_RoomPassIcon;
    [SerializeField]
    private UITexture m_RoomQrCode;
    [SerializeField]
    private UIButton m_CopyBtn;
	private void Start()
	{
	}

    public void Init(Texture qrcode)
    {
        m_RoomQrCode.mainTexture = qrcode;
        OCFastCompetitionManager manager = OCFastCompetitionManager.GetInstance();

        m_RoomDescription.text = manager.OCFastRoomName;
        // The room id is padded to nine digits, e.g. 1234 shows as 000001234.
        m_RoomId.text = manager.OCFastRoomId.ToString("000000000");
        m_PlayerCount.text = manager.MaxCompetitor.ToString();
        m_DeckFormat.text = FormatBehaviorManager.GetFormatName(manager.OCFastRoomDeckFormat);
        m_DeckFormatIcon.spriteName = manager.getDeckFormatSpriteName(Format.All);
        // The decoration gets the rotation color only for the Rotation format; every other format
        // gets the unlimited color.
        m_DeckFormatDecorationIcon.color = manager.OCFastRoomDeckFormat == Format.Rotation ? Global.FORMAT_COLOR_ROTATION_NT : Global.FORMAT_COLOR_UNLIMITED_NT;
        m_MatchRule.text = manager.GetCompetitionRuleString();
        m_WatchTalk.text = manager.GetCompetitionTalkString();
        m_WatchType.text = manager.GetWatchTypeString();
        // EventDelegate.Set replaces any existing handlers, so repeated Init calls leave a single
        // copy handler.
        EventDelegate.Set(m_CopyBtn.onClick, OnClickCopy);

        InitPass();
        UIManager.GetInstance().AttachAtlas(gameObject, true); 
    }

    private void OnClickCopy()
    {
        // Copies the padded text from the label, not the raw number.
        NativePluginWrapper.SetStringToClipboard(m_RoomId.text);
        UIManager.GetInstance().CreateConfirmationDialog(Wizard.Data.SystemText.Get("Nt_Offline_213"));
    }

    private void InitPass()
    {
        OCFastCompetitionManager manager = OCFastCompetitionManager.GetInstance();
        string roomPass = manager.OCFastRoomPass;
        // When there is a password, the room owner sees it and other players see a fixed text
        // instead.
        bool isMyRoom = PlayerStaticData.UserViewerID == manager.OwnerViewID;
        // Without a password the icon is hidden, the label is white and it shows a separate text.
        bool hasPass = !string.IsNullOrEmpty(roomPass);
        m_RoomPassIcon.gameObject.SetActive(hasPass);
        Color passColor = new Color32(30, 122, 210, 255);
        m_RoomPass.color = hasPass
            ? passColor
            : Color.white;
        if (hasPass)
        {
            if (isMyRoom)
            {
                m_RoomPass.text = manager.OCFastRoomPass;
            }
            else
            {
                m_RoomPass.text = Wizard.Data.SystemText.Get("Nt_Offline_066");
            }
        }
        else
        {
            m_RoomPass.text = Wizard.Data.SystemText.Get("Nt_Offline_067");
        }
    }
}
