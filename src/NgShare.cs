/*
 * Builds share payloads and share images for social channels. Picture flows first get an image
 * (full screen, a screen rect, a sprite's bounds, a merged pair of textures or a given texture)
 * and optionally load a QR code texture from a local file. They then lay the image out inside the
 * ShareBg prefab via InitBg, render that prefab's own camera into a fixed-size texture and save it
 * as a PNG at the temp screenshot path. SharePicture then fills a ShareInfo from config or params
 * and passes it to OnNtShare. Coroutines pass results through mQrCodeTexture and mCurShotTex, so
 * each step must be yielded on before the next reads them.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using System.Collections.Generic;
using Object = UnityEngine.Object;
using BrivoRix.Unity3d;
using JalvoNex;
using Wizard;
using Cute;
using static Cute.ResourcesManager;
using static Cute.Toolbox;
using Zenvalor;

public class NgShare : MonoBehaviour
{
    /// <summary>
    /// Camera found among the ShareBg prefab's children; beginScreenShot renders it manually into a
    /// temporary RenderTexture rather than reading the screen.
    /// </summary>
    private Camera mShareCamera;
    private GameObject mSharePrefabObj;
    private ShareBgUI mSharegBg;
    private RenderTexture mRenderTexture;
    private UIRoot mUIRoot;
    /// <summary>
    /// Set together with mCurChannle by SetShareData and read only by DoShare.
    /// </summary>
    private NgShareParams mCurShareParams;
    private ShareConst.ShareChannel mCurChannle;
    /// <summary>
    /// Output of LoadQRCodeTexture; callers read it only after yielding on that coroutine.
    /// </summary>
    private Texture2D mQrCodeTexture;
    /// <summary>
    /// Written by ScreenShotPicByRect and read afterwards by InnerProcessByBgSize as the image to
    /// compose.
    /// </summary>
    private Texture2D mCurShotTex;

    void Awake()
    {

    }

    //等到当帧截屏完成
    IEnumerator DoWaitingEndOfFrameWork(Action callBack = null)
    {
        // Resumes after the frame has finished rendering, so the callback sees a complete frame
        // buffer.
        yield return new WaitForEndOfFrame();

        if (callBack != null)
            callBack();
    }

    //等待一定的秒数
    IEnumerator DoWaitingForSeconds(int sec,Action callBack = null)
    {
        // Non-positive values are clamped, e.g. 0 or -3 both wait 1 second.
        sec = sec <= 0 ? 1 : sec;
        yield return new WaitForSeconds(sec);

        if (callBack != null)
            callBack();
    }

    //获取全局默认的界面
    ShareBgUI GetShareBgUI()
    {
        // Recreated when either the instance or its ShareBgUI component reference is missing, so
        // all fields below are refreshed together.
        if (mSharePrefabObj == null || mSharegBg == null)
        {
            Debug.LogWarning("GetShareBgUI Try To CreateShareBg!");

            Object prb = Resources.Load("Prefab/ShareBg");
            mSharePrefabObj = Instantiate(prb) as GameObject;
            mSharegBg = mSharePrefabObj.GetComponent<ShareBgUI>();
            mShareCamera = mSharePrefabObj.transform.GetComponentInChildren<Camera>();
            mUIRoot = mSharePrefabObj.transform.GetComponentInChildren<UIRoot>();
            mShareCamera.orthographic = true;
            mShareCamera.clearFlags = CameraClearFlags.Depth;

            UIManager.GetInstance().getCamera();
            // Detaching to the scene root makes the localPosition below a world position.
            mSharePrefabObj.transform.parent = null;
            mSharePrefabObj.transform.localPosition = new Vector3(3000, 3000, 0);
            mSharePrefabObj.transform.localScale = Vector3.one;
            mSharePrefabObj.transform.localEulerAngles = Vector3.zero;
            // Stays inactive until InitBg or OnReplaceBg calls Show(true).
            mSharePrefabObj.gameObject.SetActive(false);

            Debug.LogWarning("GetShareBgUI Try To Succsuss!");
        }

        return mSharegBg;
    }

    //初始化设置当前分享数据
    public void SetShareData(ShareConst.ShareChannel channel, NgShareParams mShareParams)
    {
        mCurShareParams = mShareParams;
        mCurChannle = channel;
    }

    //开始分享
    void DoShare()
    {
        Debug.Log("Start to share------------------>");

        // Picture shares leave the mask to NgShareMgr; link shares close it here right away; any
        // other type does nothing.
        if (mCurShareParams.mShareType == NgShareType.Picture)
        {
            NgShareMgr.getInstance().ShareOnePicture(mCurChannle, mCurShareParams);
        }
        else if (mCurShareParams.mShareType == NgShareType.Link)
        {
            NgShareMgr.getInstance().ShareOneLink(mCurChannle, mCurShareParams);
            CloseShareMask();
        }
    }

    //关闭遮罩
    void CloseShareMask()
    {
        NgShareMgr.getInstance().ShowMask(false);
    }

    //加载二维码图片
    IEnumerator LoadQRCodeTexture(string qrCodePath)
    {
        string fullName = qrCodePath;

        // Cleared first so an empty path or failed load yields null instead of the previous
        // share's QR texture.
        mQrCodeTexture = null;

        if (!string.IsNullOrEmpty(fullName))
        {
            // The path is read as a local file system path through the file URL scheme.
            string url = "file:///" + fullName;

            using (WWW www = new WWW(url))
            {
                yield return www;
                // The texture is kept only when the request reports no error; otherwise
                // mQrCodeTexture stays null.
                if (www != null && string.IsNullOrEmpty(www.error))
                {
                    mQrCodeTexture = www.texture;
                }
            }
        }

        yield return null;
    }


    //回调函数
    public void OnNtShare(ShareInfo shareInfo)
    {
        shareInfo.ToJsonData();
    }

    //检测当前分享的程序是否存在
    public bool CheckChannelAppExist(ShareConst.ShareChannel channel)
    {
        string pname = ShareConst.GetPlatformName(channel);
        LogHelper.Log("CheckChannelAppExist cur channel:" + (int)channel);

        bool ret = false;

        return ret;
    }

    #region 文本分享
    //分享一条只带文本的分享,除了文本分享都是直接调用分享
    public void ShareOneText(ShareConst.ShareChannel channel, string title, string desc, string text)
    {
        // The channel and title arguments are not used here.
        ShareInfo si = new ShareInfo();
        si.image = "";
        si.desc = desc;
        si.text = text;
        OnNtShare(si);
    }
    #endregion

    #region 分享url以及带url的分享

    //仅仅是分享带url的URL
    public void ShareOneLink(ShareConst.ShareChannel channel, NgShareParams shareParams)
    {
        ShareInfo si = new ShareInfo();
        si.link = shareParams.sharesLink;
        si.title = shareParams.sharetTitle;
        si.desc = shareParams.shareDesc;
        // For Weibo the link is blanked, so only the text carries content; other channels keep the
        // link.
        if (channel == ShareConst.ShareChannel.NT_SHARE_TYPE_WEIBO)
        {
            si.text = shareParams.shareText;
            si.link = "";
        }
        else
        {
            si.text = shareParams.shareText;
        }

        OnNtShare(si);
    }
    #endregion

    #region 直接分享游戏图片
    /// <summary>
    ///将截取到的收尾图片放在背景的里面合成分享平台的样式，目前是从后面往前面放！
    /// </summary>
    public IEnumerator InitBg(Texture innerTexture, Texture qrCodeTexture, QRCodeMgr.QRType qrType = QRCodeMgr.QRType.None,
        ShareConst.ShareWaterPrint waterPrint = ShareConst.ShareWaterPrint.None)
    {
        // Background and watermark assets are loaded first so UpdateData below can use them.
        yield return LoadRes(waterPrint);

        ShareBgUI bgUI = GetShareBgUI();

        bgUI.mInnerFrame.mainTexture = innerTexture;

        // Keeps the captured image's aspect ratio at the frame's fixed height, e.g. a 1280x720
        // image with frame height 400 gives scale 1.777… and width (int)711.1 = 711.
        float scale = innerTexture.width * 1f / innerTexture.height;

        bgUI.mInnerFrame.width = (int)(bgUI.mInnerFrame.height * scale);
        bgUI.mQrCodeType = qrType;
        bgUI.mWaterPrint = waterPrint;

        bgUI.mQrCodeTexture.mainTexture = qrCodeTexture;

        bgUI.UpdateData();
        bgUI.Show(true);

        yield return null;
    }


    //隐藏显示层
    public void HideBg()
    {
        ShareBgUI bgUI = GetShareBgUI();
        if (bgUI != null)
        {
            bgUI.Show(false);
        }
    }

    //直接进行图片分享
    public IEnumerator OnShareOnPicture(ShareConst.ShareChannel channel, NgShareParams shareParams, string QrCodePath = "")
    {
        // Waiting for end of frame ensures the whole screen has rendered before the capture reads
        // it.
        yield return new WaitForEndOfFrame();
        Texture2D screenShot = CapturesUtils.CaptureScreenshot(new Rect(0, 0, Screen.width, Screen.height));

        NgShareMgr.getInstance().SetScreenShot(false);

        // Must complete before InnerProcess so mQrCodeTexture holds this call's result.
        yield return LoadQRCodeTexture(QrCodePath);

        yield return InnerProcess(channel, screenShot, mQrCodeTexture, shareParams);
    }
    #endregion

    #region 加载资源
    public IEnumerator LoadRes(ShareConst.ShareWaterPrint WaterPrint)
    {
        List<String> lst = new List<string>();

        // These devices get a non-transparent background plus a QR code background; others get the
        // regular background only.
        if (NgShareMgr.getInstance().IsSpecialProcessMachine())  //如果是录像设备的过滤版本
        {
            lst.Add(Toolbox.ResourcesManager.GetAssetTypePath(ShareConst.GetStringByWaterPrint(ShareConst.ShareWaterPrint.BgGourndNoTransParent), AssetLoadPathType.NgShare, false));
            lst.Add(Toolbox.ResourcesManager.GetAssetTypePath(ShareConst.GetStringByWaterPrint(ShareConst.ShareWaterPrint.QrCodeBg), AssetLoadPathType.NgShare, false));
        }
        else
        {
            lst.Add(Toolbox.ResourcesManager.GetAssetTypePath(ShareConst.GetStringByWaterPrint(ShareConst.ShareWaterPrint.BgGround), AssetLoadPathType.NgShare, false));
        }

        // A watermark asset is added only when one is requested.
        if (WaterPrint != ShareConst.ShareWaterPrint.None)
        {
            string prinStr = ShareConst.GetStringByWaterPrint(WaterPrint);
            lst.Add(Toolbox.ResourcesManager.GetAssetTypePath(prinStr, AssetLoadPathType.NgShare, false));
        }

        // Yielding on the group load keeps InitBg from running before the assets are ready.
        yield return Toolbox.ResourcesManager.LoadAssetGroupSync(lst, null, true);
    }
    #endregion

    #region 公共内部分享流程函数，如果外部想自定义图片进行分享可以直接调用
    /// <summary>
    /// Only CardDetail and ContestQuizzes map to the CardDetail size; every other id maps to
    /// Normal. The result indexes ShareConst.PicSizes.
    /// </summary>
    private ShareConst.PicSizeType getPicSizeType(NgShareConfigTextId shareType)
    {
        ShareConst.PicSizeType retType = ShareConst.PicSizeType.Normal;

        if (shareType == NgShareConfigTextId.CardDetail || shareType == NgShareConfigTextId.ContestQuizzes)
        {
            retType = ShareConst.PicSizeType.CardDetail;
        }
        else
        {
            retType = ShareConst.PicSizeType.Normal;
        }

        return retType;
    }
    /// <summary>
    /// Common picture pipeline: compose the background, wait a frame so the updated UI is drawn,
    /// render the share camera to the temp PNG, hide the background, then share. beginScreenShot
    /// and SharePicture both use GetTempScreenShotPath, so the file written is the file shared.
    /// </summary>
    IEnumerator InnerProcess(ShareConst.ShareChannel channel, Texture innerTexture, Texture qrCodeTexture, NgShareParams shareParams)
    {
        yield return InitBg(innerTexture, qrCodeTexture, shareParams.mQrType, shareParams.mWaterPrint);

        yield return new WaitForEndOfFrame();

        yield return beginScreenShot(getPicSizeType(shareParams.ShareConfigId));

        HideBg();

        NgShareMgr.getInstance().SetScreenShot(false);

        string path = ShareConst.GetTempScreenShotPath();

        SharePicture(channel, path, shareParams);
    }
    #endregion

    #region 使用专门摄像机进行截屏 ，与预设中摄像机分离，并且高清化，截屏是所见即所得
    //开始截屏
    private IEnumerator beginScreenShot(ShareConst.PicSizeType size_type)
    {
        String fullName = ShareConst.GetTempScreenShotPath();

        //保证文件夹存在
        var dir = Path.GetDirectoryName(fullName);
        // Creates the folder so Save2Png has somewhere to write.
        if (!Directory.Exists(dir))
        {
            Directory.CreateDirectory(dir);
        }

        LogHelper.Log("ShareOnePicture path: " + fullName);

        yield return new WaitForEndOfFrame();

        // Output size comes from the PicSizes entry, not from the screen size, so shared images of
        // one size type match on every device.
        RenderTexture rt = RenderTexture.GetTemporary((int)ShareConst.PicSizes[(int)size_type].x, (int)ShareConst.PicSizes[(int)size_type].y, 0);

        mShareCamera.targetTexture = rt;
        // Manual render draws only what the share camera sees into rt.
        mShareCamera.Render();

        Rect rect = new Rect(0, 0, (int)ShareConst.PicSizes[(int)size_type].x, (int)ShareConst.PicSizes[(int)size_type].y);
        // ReadPixels copies from the active RenderTexture, so rt must be active; the rect at (0,0)
        // covers the whole texture.
        RenderTexture.active = rt;
        Texture2D screenShot = new Texture2D((int)ShareConst.PicSizes[(int)size_type].x, (int)ShareConst.PicSizes[(int)size_type].y, TextureFormat.RGB24, false);

        screenShot.ReadPixels(rect, 0, 0);
        // Apply uploads the copied pixels before the texture is saved.
        screenShot.Apply();

        // The camera target and the active texture are reset before the release so neither still
        // refers to the released texture.
        mShareCamera.targetTexture = null;
        RenderTexture.active = null;
        RenderTexture.ReleaseTemporary(rt);
        GameObject.Destroy(rt);

        CapturesUtils.Save2Png(screenShot, fullName);

        yield return new WaitForEndOfFrame();
    }

    //分享图片
    public void SharePicture(ShareConst.ShareChannel channel, string imgPath, NgShareParams shareParams)
    {
        ShareInfo si = new ShareInfo();
        CheckShareText(channel, ref si, shareParams);
        si.image = imgPath;
        si.link = "";
        OnNtShare(si);

        NgShareMgr.getInstance().SetScreenShot(false);
    }

    //检查分享文件
    void CheckShareText(ShareConst.ShareChannel channel, ref ShareInfo si, NgShareParams shareParams)
    {
        // Config text is used only when the id is non-zero and present in the dictionary. Title
        // and desc come from config; text is chosen per channel for Weibo, WeChat friend and
        // WeChat timeline, and other channels keep whatever text the new ShareInfo holds.
        int shareCfgId = (int)shareParams.ShareConfigId;

        if (shareCfgId != 0 && Wizard.Data.Master.ZenvalorShareConfigDic != null && Wizard.Data.Master.ZenvalorShareConfigDic.ContainsKey(shareCfgId))
        {
            var itemData = Wizard.Data.Master.ZenvalorShareConfigDic[shareCfgId];

            si.title = itemData.title;
            si.desc = itemData.desc;

            if (channel == ShareConst.ShareChannel.NT_SHARE_TYPE_WEIBO)
            {
                si.text = itemData.weibo;
            }
            else if (channel == ShareConst.ShareChannel.NT_SHARE_TYPE_WEIXIN_FRIEND)
            {
                si.text = itemData.weixin_friend;
            }
            else if (channel == ShareConst.ShareChannel.NT_SHARE_TYPE_WEIXIN_TIMELINE)
            {
                si.text = itemData.weixin_circle;
            }

        }
        else
        {
            si.title = shareParams.sharetTitle;
            si.text = shareParams.shareText;
            si.desc = shareParams.shareDesc;
        }

        // Empty fields get literal placeholders, e.g. a config entry with an empty desc gives desc
        // "desc".
        if (string.IsNullOrEmpty(si.title))
            si.title = "title";

        if (string.IsNullOrEmpty(si.text))
            si.text = "text";

        if (string.IsNullOrEmpty(si.desc))
            si.desc = "desc";
    }
    #endregion

    #region 按照背景的大小进行截取图片进行分享
    public IEnumerator SharePictureByBg(ShareConst.ShareChannel channel, Camera uiCamera,UIRoot uiRoot, UISprite bgSprite, NgShareParams shareParams, string QrCodePath = "")
    {
        // With a null sprite nothing is captured or shared.
        if (bgSprite != null)
        {
            yield return InnerProcessByBgSize(channel, uiCamera, uiRoot, bgSprite, shareParams, QrCodePath);
        }

        yield return null;
    }

    IEnumerator ScreenShotPicByBg(Camera uiCamera, UIRoot uiRoot,UISprite bgText, NgShareParams shareParams)
    {
        Camera camera = uiCamera;
        UISprite bgObj = bgText;

        // The sprite's world position converted to screen pixels is used as the centre of the
        // capture rect.
        Vector3 viewPos = camera.WorldToScreenPoint(bgObj.transform.position);
        UIRoot root = uiRoot;
        float div = 1.0f;
        if (root != null)
        {
            // div is UI units per screen pixel, e.g. activeHeight 720 on a 1440-pixel-high screen
            // gives 0.5, so a 400x300 sprite becomes 800x600 pixels; centred at (960,540) the rect
            // starts at (560,240).
            div = root.activeHeight * 1.0f / Screen.height;
        }

        Vector3 wSize = new Vector3(bgObj.width, bgObj.height, 1);
        wSize = wSize / div;
        Rect rect = new Rect(viewPos.x - wSize.x / 2, viewPos.y - wSize.y / 2, wSize.x, wSize.y);

        yield return ScreenShotPicByRect(uiCamera, rect, shareParams);
    }

    IEnumerator ScreenShotPicByRect(Camera uiCamera, Rect screenRect, NgShareParams shareParams)
    {
        Camera camera = uiCamera;
        string fullName = ShareConst.GetTempScreenShotPath();
        LogHelper.Log("GetTempScreenShotPath path:" + fullName);

        var dir = Path.GetDirectoryName(fullName);
        if (!Directory.Exists(dir))
        {
            Directory.CreateDirectory(dir);
        }

        yield return new WaitForEndOfFrame();

        // The output texture is one pixel larger than the rect on each axis, e.g. an 800x600 rect
        // gives 801x601.
        mCurShotTex = CapturesUtils.ScreenShotByCamera(camera, screenRect,
            new Vector2(screenRect.width + 1, screenRect.height + 1));
        CapturesUtils.Save2Png(mCurShotTex, fullName);

        yield return new WaitForEndOfFrame();
    }

    IEnumerator InnerProcessByBgSize(ShareConst.ShareChannel channel, Camera uiCamera, UIRoot uiRoot,UISprite bgSprite, NgShareParams shareParams, string QrCodePath = "")
    {
        // Besides setting mCurShotTex, this saves a PNG at the temp path, which the no-background
        // branch shares directly.
        yield return ScreenShotPicByBg(uiCamera, uiRoot, bgSprite, shareParams);

        if (shareParams.isNeedBg)
        {
            yield return LoadQRCodeTexture(QrCodePath);

            yield return new WaitForEndOfFrame();

            yield return InitBg(mCurShotTex, mQrCodeTexture, shareParams.mQrType, shareParams.mWaterPrint);

            yield return new WaitForEndOfFrame();

            yield return InnerProcess(channel, mCurShotTex, mQrCodeTexture, shareParams);
        }
        else
        {
            //如果不需要合成背景，那么直接分享图片即可
            string path = ShareConst.GetTempScreenShotPath();
            SharePicture(channel, path, shareParams);
        }


        // Runs after either branch.
        NgShareMgr.getInstance().SetScreenShot(false);
    }
    #endregion

    #region 把UI合并截取分享,目前用于卡牌的截图分享，并且卡牌是背景层+中间的粒子层+UI正面层,使用卡牌的截图截取，无需额外法阵等
    IEnumerator innerMergeShot(ShareConst.ShareChannel channel, Camera uiCamera, UISprite frontObj, UITexture bgObj, NgShareParams shareParams, string qrCodeURL = "", string logoRes = "")
    {
        Camera camera = uiCamera;
        UITexture bgTexture = bgObj;
        UISprite frontSprite = frontObj;

        // Same rect maths as ScreenShotPicByBg, but the root comes from UIManager and the size
        // from the texture; the capture is requested at full screen size.
        Vector3 viewPos = camera.WorldToScreenPoint(bgTexture.transform.position);
        UIRoot root = UIManager.GetInstance().UIManagerRoot;
        float div = 1.0f;
        if (root != null)
        {
            div = root.activeHeight * 1.0f / Screen.height;
        }

        Vector3 wSize = new Vector3(bgTexture.width, bgTexture.height, 1);
        wSize = wSize / div;
        Rect rect = new Rect(viewPos.x - wSize.x / 2, viewPos.y - wSize.y / 2, wSize.x, wSize.y);

        yield return new WaitForEndOfFrame();

        Texture2D backPic = CapturesUtils.ScreenShotByCamera(camera, rect,
            new Vector2(Screen.width, Screen.height));

        Texture2D qrCodePic = null;
        // A 128x128 QR code is generated only for a non-empty URL, with a logo when logoRes is
        // given; otherwise qrCodePic stays null when merged.
        if (qrCodeURL != "")
        {
            if (String.IsNullOrEmpty(logoRes))
            {
                qrCodePic = QRCode.GenerateQRCode(qrCodeURL, 128, 128);
            }
            else
            {
                qrCodePic = QRCode.GenerateQRCodeWithLogo(qrCodeURL, 128, 128, logoRes);
            }
        }

        CapturesUtils.MergeQRCode(backPic, qrCodePic, false);
        // Written to the merge path rather than the temp screenshot path, and that merge path is
        // what gets shared.
        string path = ShareConst.GetTempMergePicPath();
        LogHelper.Log("ShotTextureByScreenRect:" + path);
        CapturesUtils.Save2Png(backPic, path);

        SharePicture(channel, path, shareParams);

        yield return null;
    }
    #endregion

    #region 高级分享功能,尽量不要使用这部分做分享！

    #region 根据屏幕大小截图进行分享,不推荐 :(
    public IEnumerator ShareByScreenRect(ShareConst.ShareChannel channel, Rect screeRect, NgShareParams shareParams, string QrCodePath = "")
    {

        yield return new WaitForEndOfFrame();
        Texture2D screenShot = CapturesUtils.CaptureScreenshot(screeRect);

        // With a background the capture goes through the full composing pipeline; without one the
        // raw capture is saved to the temp path and shared.
        if (shareParams.isNeedBg)
        {
            yield return LoadQRCodeTexture(QrCodePath);

            yield return new WaitForEndOfFrame();

            yield return InitBg(screenShot, mQrCodeTexture, shareParams.mQrType, shareParams.mWaterPrint);

            yield return new WaitForEndOfFrame();

            yield return InnerProcess(channel, screenShot, mQrCodeTexture, shareParams);
        }
        else
        {
            //如果不需要添加背景，那么直接进行分享
            String fullName = ShareConst.GetTempScreenShotPath();
            LogHelper.Log("GetTempScreenShotPath path:" + fullName);

            var dir = Path.GetDirectoryName(fullName);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            CapturesUtils.Save2Png(screenShot, fullName);

            yield return new WaitForEndOfFrame();
            SharePicture(channel, fullName, shareParams);
        }
    }
    #endregion

    #region 通过图片url来进行分享 :(

    public IEnumerator ShareByTexture(ShareConst.ShareChannel channel, Texture2D texture, NgShareParams shareParams, string QrCodePath = "")
    {
        yield return LoadQRCodeTexture(QrCodePath);

        yield return InnerProcess(channel, texture, mQrCodeTexture, shareParams);
    }
    #endregion

    #region 合并一个整图的图片到一个界面上，然后进行分享 :(
    public IEnumerator ShareMergePicture(ShareConst.ShareChannel channel, string bgImgPath, String targeImgPath, NgShareParams shareParams, string QrCodePath = "")
    {
        LogHelper.Log("ShareMergePicture start  ");
        ResourcesManager resManager = Cute.ResourcesManager.Instance;
        //先加载整张图片的背景图片和内容背景图片
        Texture2D backgroudTex = resManager.LoadObject<Texture2D>(bgImgPath, true, false);

        Texture2D frontTex = resManager.LoadObject<Texture2D>(targeImgPath, true, false);

        // If either texture fails to load, nothing is shared and the coroutine simply ends.
        if (frontTex != null && backgroudTex != null)
        {
            LogHelper.Log("ShareMergePicturec callback coming ");

            // Blank target sized to the background, which Merge2Textures combines with both loaded
            // textures.
            Texture2D prepareTex = new Texture2D(backgroudTex.width, backgroudTex.height, TextureFormat.ARGB32, false);

            Texture2D target = CapturesUtils.Merge2Textures(prepareTex, backgroudTex, frontTex, null);

            yield return LoadQRCodeTexture(QrCodePath);

            yield return InnerProcess(channel, target, mQrCodeTexture, shareParams);
        }

        yield return null;
    }
    #endregion
    #region 使用替换默认背景的方式进行截图，保证所有分享图片大小都是一致的
    /// <summary>
    /// 进行背景替换，所有的背景宽高最好都与截图宽高比一致
    /// </summary>
    public IEnumerator OnReplaceBg(ShareConst.ShareChannel channel, GameObject bgObj, NgShareParams shareParams)
    {
        // GetShareBgUI creates the prefab if needed before the background is replaced.
        yield return GetShareBgUI();

        //进行背景替换
        GetShareBgUI().ReplaceBg(bgObj);
        //显示背景
        GetShareBgUI().Show(true);

        yield return new WaitForEndOfFrame();

        //进行全屏截屏
        yield return beginScreenShot(getPicSizeType(shareParams.ShareConfigId));

        //隐藏背景
        HideBg();

        //隐藏遮罩
        NgShareMgr.getInstance().SetScreenShot(false);

        string path = ShareConst.GetTempScreenShotPath();

        // Shares the file beginScreenShot wrote just above.
        SharePicture(channel, path, shareParams);
    }

    //通过一张大图进行分享
    public IEnumerator OnShareByOnePicture(ShareConst.ShareChannel channel, Texture2D tex, NgShareParams shareParams, string QrCodePath = "")
    {
        yield return LoadQRCodeTexture(QrCodePath);

        yield return InnerProcess(channel, tex, mQrCodeTexture, shareParams);
    }
    #endregion

    #endregion
}
