/*
 * Fills the card used as a share image background: the player name, a spaced viewer id, a group
 * label for the QR type, a frame texture and an optional rank tag. UpdateData picks the frame from
 * NgShareMgr's device check. ReplaceBg lets a caller swap its own object in for the default
 * background, and Show(false) later destroys that object.
 */
using UnityEngine;
using Zenvalor;
using Wizard;
using Cute;


public class ShareBgUI : MonoBehaviour 
{
    [SerializeField]
    public UILabel mtxtName;

    [SerializeField]
    public UILabel mtxtViewId;

    [SerializeField]
    public UILabel mtxtGroup;

    [SerializeField]
    public UITexture mBgTexture;

    [SerializeField]
    public UITexture mQrCodeTexture;

    [SerializeField]
    public UITexture mInnerFrame;//内部的大框

    [SerializeField]
    public UITexture mRankTexture;

    [SerializeField]
    public UITexture mQrCodeBg;

    [SerializeField]
    public GameObject mBgObj;//背景图

    public QRCodeMgr.QRType mQrCodeType;
    public ShareConst.ShareWaterPrint mWaterPrint;

    private GameObject mReplaceBgObj;

    public void UpdateScreenSize()
    {
        mBgTexture.width = Screen.width;
        mBgTexture.height = Screen.height;
    }

    /// <summary>
    /// The object is reparented beside mBgObj with a reset local transform and kept, so this card
    /// owns it from here: OnDestoryBgObj or Show(false) destroys it. UpdateData turns mBgObj back
    /// on but leaves a replacement in place.
    /// </summary>
    public void ReplaceBg(GameObject obj)
    {
        mBgObj.SetActive(false);
        obj.transform.parent = mBgObj.transform.parent;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        obj.transform.localEulerAngles = Vector3.zero;
        mReplaceBgObj = obj;
        mReplaceBgObj.SetActive(true);
    }

    public void OnDestoryBgObj()
    {
        if (mReplaceBgObj != null)
        {
            Destroy(mReplaceBgObj);
            mReplaceBgObj = null;
        }
    }

    public void UpdateData()
    {
        mBgObj.SetActive(true);
        mtxtName.text = PlayerStaticData.UserName;
        string viewerid = Cute.Certification.ViewerId.ToString();
        // Ids of 11 or more digits are split into groups of three from the left, which takes
        // (n-1)/3 spaces. A 12-digit id, 123456789012, fills a 15-char array as "123 456 789 012".
        // Shorter ids are shown unchanged.
        if (viewerid.Length >= 11)
        {
            char[] viewerIdArray = new char[viewerid.Length + (viewerid.Length - 1) / 3];
            int j = 0;
            for ( int i = 0; i < viewerid.Length;i++)
            {
                if (i > 0 && i % 3 == 0)
                {
                    viewerIdArray[j++] = ' ';
                }
                viewerIdArray[j] = viewerid[i];
                j++;
            } 
            viewerid = new string(viewerIdArray);
        }

       
        mtxtViewId.text = viewerid.ToString();
        mtxtGroup.text = ShareConst.GetStringByShareType(mQrCodeType);

        ResourcesManager rm = Toolbox.ResourcesManager;

        // This local frame choice is separate from the mWaterPrint field, which only drives the
        // rank tag below.
        ShareConst.ShareWaterPrint mWaterprint = ShareConst.ShareWaterPrint.BgGround;
        bool isSpecialProcessMachine = NgShareMgr.getInstance().IsSpecialProcessMachine();
        if (isSpecialProcessMachine)
        {
            mWaterprint = ShareConst.ShareWaterPrint.BgGourndNoTransParent;

            if (UIManager.IsIphoneX)
            {
                int width = 951;
                mInnerFrame.width = width;
            }

            // Raising the inner frame one depth above the background makes NGUI draw it on top of
            // the opaque frame.
            mInnerFrame.depth = mBgTexture.depth + 1;
            mQrCodeBg.gameObject.SetActive(true);

            string qrcodeBgPath = ShareConst.GetStringByWaterPrint(ShareConst.ShareWaterPrint.QrCodeBg);
            mQrCodeBg.mainTexture = rm.LoadObject<Texture>(Toolbox.ResourcesManager.GetAssetTypePath(qrcodeBgPath, ResourcesManager.AssetLoadPathType.NgShare, true), true, false);
        }
        else
        {
            mQrCodeBg.gameObject.SetActive(false);
        }

        string sBgName = ShareConst.GetStringByWaterPrint(mWaterprint);
        mBgTexture.gameObject.SetActive(false);
        mBgTexture.mainTexture = rm.LoadObject<Texture>(Toolbox.ResourcesManager.GetAssetTypePath(sBgName, ResourcesManager.AssetLoadPathType.NgShare, true), true, false);
        mBgTexture.gameObject.SetActive(true);
      
        if (mWaterPrint != ShareConst.ShareWaterPrint.None)
        {
            string sWaterName = ShareConst.GetStringByWaterPrint(mWaterPrint);
            mRankTexture.mainTexture = rm.LoadObject<Texture>(Toolbox.ResourcesManager.GetAssetTypePath(sWaterName, ResourcesManager.AssetLoadPathType.NgShare, true), true, false);
            mRankTexture.gameObject.SetActive(true);
        }
        else
        {
            mRankTexture.gameObject.SetActive(false);
        }
    }

    public void Show(bool isShow)
    {
        this.gameObject.SetActive(isShow);
        if (!isShow)
        {
            OnDestoryBgObj();
        }
    }
}
