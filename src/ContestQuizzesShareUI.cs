/*
 * Builds the image used when a vote is shared. Init stores the item, the candidate and the viewer
 * id. LoadResources then generates a QR code file, loads the frame and icon assets as a group, and
 * reads the QR file as a texture. It then fills the labels and textures and calls the caller's
 * callback. Init must run first, since both the resource list and the QR request read what it
 * stored; destroying the object releases the same asset group.
 */
using UnityEngine;
using System;
using System.Collections;

using Wizard;
using System.Collections.Generic;
using Cute;

public class ContestQuizzesShareUI : MonoBehaviour {

    [SerializeField]
    private UITexture TexQRCode;

    [SerializeField]
    private UITexture _bgTexture;
    [SerializeField]
    private UITexture _skinImageTexture;

    [SerializeField]
    private UILabel _playerName;
    [SerializeField]
    private UILabel _titleName;

    private int viewer_id;

    private ContestQuizzesPlayerInfo playerInfo;
    private ContestQuizzesItemInfo rootInfo;

    public void Init(ContestQuizzesItemInfo rootInfo, ContestQuizzesPlayerInfo playerInfo, int viewer_id)
    {
        this.viewer_id = viewer_id;
        this.playerInfo = playerInfo;
        this.rootInfo = rootInfo;
    }

    private List<string> GetResourcePaths()
    {
        List<string> resList = new List<string>();

        string resName = Cute.Toolbox.ResourcesManager.GetAssetTypePath("nt_share_frame_vote", Cute.ResourcesManager.AssetLoadPathType.ContestQuizzes, false);
        resList.Add(resName);
        // The player's icon, drawn by UpdateUI; an empty name gives an empty path, which the
        // group skips.
        resList.Add(playerInfo.getIconLoadPath());

        return resList;
    }

    private void UpdateUI()
    {
        // Loads the same asset that GetResourcePaths lists, but with the flag true, as the logo
        // and icon loaders do.
        string resName = Cute.Toolbox.ResourcesManager.GetAssetTypePath("nt_share_frame_vote", Cute.ResourcesManager.AssetLoadPathType.ContestQuizzes, true);
        _bgTexture.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject(resName, true) as Texture;
        _skinImageTexture.mainTexture = playerInfo.getIconTexture();
        _playerName.text = Wizard.Data.SystemText.Get("Nt_ContestQuizzes_034") + playerInfo.playerName;
        _titleName.text = rootInfo.title;
    }

    public void LoadResources(Action callback)
    {
        Zenvalor.QRCodeMgr.GenerateFromFriend(viewer_id, (result, filePath) =>
        {
            // If QR generation fails, the path is empty and the image is still built, only without
            // a QR code.
            string qr_path = result ? filePath : "";
            UIManager.GetInstance().StartCoroutine(Cute.Toolbox.ResourcesManager.LoadAssetGroupAsync(GetResourcePaths(), () =>
            {
                UIManager.GetInstance().StartCoroutine(LoadQRCodeTexture(qr_path, () =>
                {
                    UpdateUI();

                    callback.Call();
                }));
            }, true));

        });
    }


    IEnumerator LoadQRCodeTexture(string path, Action callback)
    {
        Texture2D qr_code = null;
        if (!string.IsNullOrEmpty(path))
        {
            // The generated file is read through a local file URL; a load error leaves the QR
            // texture null and does not stop the chain.
            string qr_url = "file:///" + path;
            using (WWW www = new WWW(qr_url))
            {
                yield return www;
                if (www != null && string.IsNullOrEmpty(www.error))
                {
                    qr_code = www.texture;
                }
            }
        }
        TexQRCode.mainTexture = qr_code;

        // Runs whether or not a QR texture was loaded, so UpdateUI and the outer callback run
        // either way.
        callback.Call();
    }

    void OnDestroy()
    {
        UnloadResources();
    }

    void UnloadResources()
    {
        Cute.Toolbox.ResourcesManager.RemoveAssetGroup(GetResourcePaths());
    }
}
