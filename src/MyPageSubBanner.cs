/*
 * Builds and stacks the my-page sub banners. CreateBannerImage copies the server's sub-banner list
 * and deactivates the whole object if the list is empty. It then loads images, waits until the
 * object is active in the hierarchy, destroys the old children and adds one banner per entry,
 * cloning the badge template where an entry needs one. RepositionBannerObject stacks only the
 * active banners. HideAndRepositionBanner calls it after hiding banners, and both read
 * BannerGameObject, which creation fills. OnTextureMappingModify runs on the texture helper's
 * download-done delegate, registered in Start, and assigns textures to children that still lack
 * one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// MY PAGE サブバナーレイアウト用スクリプト
/// </summary>
public class MyPageSubBanner : MyPageBannerBase
{
    /// <summary>
    /// Vertical step in local units between stacked banners. The third visible banner sits at y =
    /// -146.
    /// </summary>
    const int BANNER_VERTICAL_SPACING = 73;

    [SerializeField] private GameObject _bannerRoot;
    [SerializeField] private GameObject _roomCampaignBadge;

    private void Start()
    {
        EventDelegate.Add(NtBannerTextureHelper.instance.OnDownloadTextureDone, OnTextureMappingModify);
    }

    #region Public 関数 ////////////////////////////////

    /// <summary>
    /// 表示or非表示に関わらず閉じられるバナーが閉じられたときの処理
    /// </summary>
    /// <param name="click"></param>
    public void HideAndRepositionBanner(string click)
    {
        if (_bannerList == null || _bannerList.Count <= 0)
        {
            return;
        }
        foreach (var _banner in _bannerList)
        {
            // Every banner whose Click matches is hidden, including duplicates. Hidden banners are
            // skipped on restacking rather than removed from the list.
            if (_banner.Click == click)
            {
                _banner.BannerGameObject.SetActive(false);
            }
        }
        RepositionBannerObject();
    }

    #endregion

    //サブバナー初期表示
    protected override System.Collections.IEnumerator CreateBannerImage()
    {
        // Hides the template badge so that only the clones added below are visible.
        _roomCampaignBadge.SetActive(false);
        
        //サーバーからの情報を取得
        if (Wizard.Data.MyPage.data._subBannerInfoList != null)
            _bannerList = new List<MyPageBannerBase.BannerInfo>(Wizard.Data.MyPage.data._subBannerInfoList);

        // With no banners the component turns itself off and builds nothing.
        if (_bannerList == null || _bannerList.Count <= 0)
        {
            gameObject.SetActive(false);
            yield break;
        }

        yield return LoadBannerImage();
        while (!gameObject.activeInHierarchy)
        {
            yield return null;
        }
        for (int i = 0; i < _bannerRoot.transform.childCount; i++)
        {
            UnityEngine.Object.Destroy(_bannerRoot.transform.GetChild(i).gameObject);
        }

        // Object.Destroy is deferred, so waiting for the end of the frame lets the old children go
        // before the new ones are added.
        yield return new WaitForEndOfFrame();

        //サブバナー作成
        for (int i = 0; i < _bannerList.Count; i++)
        {
            GameObject banner = NGUITools.AddChild(_bannerRoot, _bannerImagePrefab);
            InitializeEventHandler(banner, _bannerList[i]);

            if (_bannerList[i].NeedBadge)
            {
                GameObject badge = NGUITools.AddChild(banner, _roomCampaignBadge);
                // The template badge is inactive, so each copy keeps its position and is shown
                // here.
                badge.transform.localPosition = _roomCampaignBadge.transform.localPosition;
                badge.SetActive(true);
            }

            // Keeping the object on the entry lets hiding and restacking find it later by list
            // order.
            _bannerList[i].BannerGameObject = banner;
        }

        RepositionBannerObject();
    }

    /// <summary>
    /// 非アクティブのバナーは考慮して、バナーを縦に並べる
    /// </summary>
    void RepositionBannerObject()
    {
        int repositionIndex = 0;
        // Inactive banners do not advance the index, so no gaps appear. With A, hidden B and C, A
        // lands at y = 0 and C at y = -73.
        foreach(var banner in _bannerList)
        {
            GameObject gameObj = banner.BannerGameObject;
            if (gameObj.activeSelf)
            {
                var newPosition = Vector3.zero;
                newPosition += Vector3.down * repositionIndex * BANNER_VERTICAL_SPACING;
                gameObj.transform.localPosition = newPosition;

                repositionIndex++;
            }
        }
    }

    #region private 関数 ////////////////////////////////

    /// <summary>
    /// バナー画像の読み込みが終わったことを取得するイベント
    /// </summary>
    void OnTextureMappingModify()
    {
        if (_bannerList == null)
        {
            return;
        }
        // Creation counts as finished only when the helper holds exactly one texture per list
        // entry.
        if (NtBannerTextureHelper.instance.GetTextureAmount() == _bannerList.Count)
        {
            _isCreate = true;
        }

        if (this._bannerRoot != null)
        {
            for (int i = 0; i < this._bannerRoot.transform.childCount; i++)
            {
                Transform trans = this._bannerRoot.transform.GetChild(i);
                // Each child's name must parse as an integer. That value, not the child order, is
                // the index into _bannerList.
                int j = int.Parse(trans.name);
                trans.name = j.ToString();
                UITexture sprite = trans.gameObject.GetComponent<UITexture>();
                if (sprite.mainTexture == null)
                {
                    if (i < _bannerList.Count)
                    {
                        string imageName = _bannerList[j].ImageName;
                        // Keeps the text after the last slash: "a/b/c.png" gives "c.png". With no
                        // slash, LastIndexOf returns -1, so the whole name is kept.
                        string baseImageName = imageName.Substring(imageName.LastIndexOf("/") + 1);
                        UnityEngine.Texture2D texture = NtBannerTextureHelper.instance.GetImage(baseImageName);
                        sprite.mainTexture = texture;
                    }
                }
            }
        }
    }

    #endregion
}
