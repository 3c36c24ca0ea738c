/*
 * Builds a recruitment invitation card. Init stores a viewer id. LoadResources asks
 * Zenvalor.QRCodeMgr to generate a friend QR image for that id, loads the background asset group,
 * reads the generated image from disk into the QR texture, and then fills the background, name and
 * ID labels before invoking the caller's callback. The background choice depends on
 * NtFriendRecruitActivityInfo.SelfType, so GetResourcePaths and UpdateUI must pick the same asset
 * name for the loaded texture to be found.
 */
using Cute;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 招募邀请函
/// </summary>
public class NtShareFriendRecruitUI : MonoBehaviour {

    [SerializeField]
    private UITexture _backGroud;
    [SerializeField]
    private UILabel _txtUserName;
    [SerializeField]
    private UILabel _txtUserID;

    [SerializeField]
    private UITexture _tex2DCode;

    /// <summary>
    /// Set by Init and used only as the input for QR generation, so Init must run before
    /// LoadResources.
    /// </summary>
    private int viewer_id;

    public void Init(int viewer_id) {
        this.viewer_id = viewer_id;
    }

    // Use this for initialization
    void Start () {

	}

    /// <summary>
    /// An empty path skips loading, and a request error leaves the texture null, so the QR widget
    /// is cleared rather than keeping an old image; callback runs in every case so the load chain
    /// continues.
    /// </summary>
    IEnumerator LoadQRCodeTexture(string path, System.Action callback) {
        Texture2D qr_code = null;

        if (!string.IsNullOrEmpty(path)) {
            string url = "file:///" + path;
            using (var www = new WWW(url)) {
                yield return www;
                if (www != null && string.IsNullOrEmpty(www.error)) {
                    qr_code = www.texture as Texture2D;
                }
            }
        }

        _tex2DCode.mainTexture = qr_code;
        callback.Call();
    }

    List<string> GetResourcePaths() {
        var paths = new List<string>();

        // A SelfType of 3 selects the second background and any other value selects the first;
        // UpdateUI repeats this test when reading the texture back.
        if (Wizard.Data.NtFriendRecruitActivityInfo.SelfType == 3) {
            paths.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath("nt_share_friend_recruit_bg_2", Cute.ResourcesManager.AssetLoadPathType.NgShare, false));
        } else {
            paths.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath("nt_share_friend_recruit_bg_1", Cute.ResourcesManager.AssetLoadPathType.NgShare, false));
        }
        return paths;
    }

    public void LoadResources(System.Action callback) {
        // A failed generation becomes an empty path, which still loads the background but leaves
        // the QR blank; both coroutines run on the UIManager instance rather than on this
        // component.
        Zenvalor.QRCodeMgr.GenerateFromFriend(viewer_id, (result, filePath) => {
            string qr_path = result ? filePath : "";
            UIManager.GetInstance().StartCoroutine(Cute.Toolbox.ResourcesManager.LoadAssetGroupAsync(GetResourcePaths(), () => {
                UIManager.GetInstance().StartCoroutine(LoadQRCodeTexture(qr_path, () => {
                    UpdateUI();
                    callback.Call();
                }));
            }, true));
        });
    }

    void UpdateUI() {
        _backGroud.mainTexture = Wizard.Data.NtFriendRecruitActivityInfo.SelfType == 3 ? Cute.Toolbox.ResourcesManager.LoadObject<Texture>(Cute.Toolbox.ResourcesManager.GetAssetTypePath("nt_share_friend_recruit_bg_2", Cute.ResourcesManager.AssetLoadPathType.NgShare, true)) : Cute.Toolbox.ResourcesManager.LoadObject<Texture>(Cute.Toolbox.ResourcesManager.GetAssetTypePath("nt_share_friend_recruit_bg_1", Cute.ResourcesManager.AssetLoadPathType.NgShare, true));
        _txtUserName.text = Wizard.PlayerStaticData.UserName;
        // For example, viewer id 123456789 formats as "123,456,789", and the commas become spaces
        // to give "123 456 789" before GetUserIDHidden is applied.
        _txtUserID.text = VideoHostingUtil.GetUserIDHidden(string.Format("{0:#,0}", Wizard.PlayerStaticData.UserViewerID).Replace(",", " "));
    }

    void OnDestory() {
    }

    void initEventListener() {
    }

}
