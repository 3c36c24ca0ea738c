/*
 * Shares the shown card: closes the panel silently, then opens the share dialog with a friend QR
 * code for the player's viewer id. When a channel is picked manually, a hidden share-card view is
 * built for the card's resource id and, once its resources load, handed to the share manager as
 * the replacement image.
 */
using UnityEngine;
using Wizard;
using Zenvalor;

/// <summary>
/// カード詳細UI_Share
/// </summary>
public partial class CardDetailUI : UIBase {

    private void OnClickShareButton(GameObject go) {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
        CloseDefault(false);

        NgShareParams shareParams = new NgShareParams();
        shareParams.mQrType = QRCodeMgr.QRType.Friend;
        shareParams.qrCodeUrlParams = new object[] { PlayerStaticData.UserViewerID };
        shareParams.ShareConfigId = NgShareConfigTextId.CardDetail;

        shareParams.mOnManualShareing = channel => {
            NtShareCardUI m_ShareCardUI = Instantiate(m_ShareCardUIPrefab);
            m_ShareCardUI.gameObject.SetActive(false);
            m_ShareCardUI.Init(CardData.ResourceCardId, PlayerStaticData.UserViewerID);
            m_ShareCardUI.LoadResources( () => {
                NgShareMgr.getInstance().ShareReplaceBgObj(channel, m_ShareCardUI.gameObject, shareParams);
            });
        };

        NgShareDialogMgr.getInstance().ShowShareDialog(shareParams);
    }
}
