/*
 * Feeds banner rows from the shared load data into a banner list. LoadBanner waits for the rows
 * and hands copies of their image, click and status fields to the list. The item callback later
 * reads the same shared rows by index to fill each banner item, including its tag.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class NtMyPageBannerListWrap : MonoBehaviour
{
    public class BannerInfo
    {
        public int Id;
        public string ImageName;
        public int TagType;
        public string Click;
        public string Status;
    }

    public NtBannerList ntBannerList;

    void Start()
    {
        ntBannerList.ShowBar(false);
    }

    public IEnumerator LoadBanner()
    {
        var bannerList = Wizard.Data.Load.data._myPageBannerList;
        // Polls once per frame, so the coroutine never finishes while the shared list stays null.
        while (bannerList == null)
        {
            yield return null;
            bannerList = Wizard.Data.Load.data._myPageBannerList;
        }

        UnisdkMgr.GetInstance().Log("bannerList:" + bannerList);

        //设置图片资源
        List<NtBannerList.BannerInfo> list = new List<NtBannerList.BannerInfo>();
        for (int i = 0; i < bannerList.Count; i++)
        {
            NtBannerList.BannerInfo info = new NtBannerList.BannerInfo();
            info.ImageName = bannerList[i].ImageName;
            info.Click = bannerList[i].Click;
            info.Status = bannerList[i].Status;
            list.Add(info);
        }

        // Subscribed before the data is set, so items initialized during SetBannerData are already
        // handled.
        ntBannerList.OnInitializeItemCallBack += _OnInitializeItem;

        ntBannerList.SetBannerData(list);
    }

    protected void _OnInitializeItem(GameObject go, int wrapIndex, int realIndex)
    {
        // The wrap index, not realIndex, selects the row. An index at or past the row count, such
        // as 4 with 3 rows, leaves the item unchanged.
        int idx = wrapIndex;
        if (Wizard.Data.Load.data._myPageBannerList.Count > idx)
        {
            BannerInfo info = Wizard.Data.Load.data._myPageBannerList[idx];
            NtMyPageBannerItem script = go.GetComponent<NtMyPageBannerItem>();
            if (script != null)
            {
                script.SetData(info);
            }
        }

    }
}
