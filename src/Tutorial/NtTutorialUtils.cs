/*
 * Tracks which tutorial pages and tutorial steps a player has finished, storing progress in local
 * save data. The keys include the viewer ID, so each account keeps its own record. Pages with enum
 * values 1 to 15 store the highest finished tutorial ID under a page key plus one key per step;
 * other values use only a per-tutorial key. UpdateServerStae merges a server bit mask into this
 * local state by marking the page of each set bit as finished. The class also holds UI helpers for
 * measuring an object's size and for timestamps.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Cute;
using LitJson;
using Wizard;
using JsonListRequest;
using LibWizard;
using NativeExtension;

namespace Tutorial
{
    public class NtTutorialUtils
    {
        private static NtTutorialUtils m_inst;
        private const string NtTutorialStr = "NtTutorial_";

        private NtTutorialUtils() { }

        public static NtTutorialUtils GetInstance()
        {
            if (m_inst == null)
            {
                m_inst = new NtTutorialUtils();
            }
            return m_inst;
        }
		
		/// <summary>
		/// Collects the teach points of one page from master data in ascending id order; returns an
		/// empty list when master data is not loaded.
		/// </summary>
		public List<ZenvalorTutorialData> GetTeachPointListByPageId(NtTutorialPageId pageId)
        {
            List<ZenvalorTutorialData> dataList = new List<ZenvalorTutorialData>();
            if (Data.Master == null || Data.Master.ZenvalorTutorialDic == null)
            {
                return dataList;
            }
            foreach (KeyValuePair<int, ZenvalorTutorialData> pair in Data.Master.ZenvalorTutorialDic)
            {
                if ((int)pageId == pair.Value.page_type_id)
                {
                    dataList.Add(pair.Value);
                }
            }
            //id to sort
            dataList.Sort(delegate(ZenvalorTutorialData a, ZenvalorTutorialData b)
            {
                return a.id - b.id;
            });
            return dataList;
        }

        //检查 loacl
        public bool isTutorialByPageId(NtTutorialPageId pageId, int tutorialId)
        {
            int pageIndex = 0;
            // Pages 1 to 15 are checked through the page key and any other value through the
            // tutorial key; finished means a stored number above 0.
            if ((int)pageId > 0 && (int)pageId < 16)
            {
                pageIndex = GetTutorialIdByPageId(pageId);
            }
            else
            {
                pageIndex = int.Parse(Cute.Toolbox.SavedataManager.GetString(GetTutorialKey(tutorialId), "0"));
            }
            return pageIndex > 0;
        }
        //检查 service 
        public void UpdateServerStae(JsonData ResponseData)
        {
            if (ResponseData.Keys.Contains("guide_pages"))
            {
                string bitPage = ResponseData["guide_pages"].ToString();
                // An empty value is read as 0, meaning no pages.
                bitPage = string.IsNullOrEmpty(bitPage) ? "0" : bitPage;
                long serverPageId = long.Parse(bitPage);
                // Any positive mask is applied bit by bit; server bits never clear local progress.
                if (serverPageId > 0)
                {
                    //根据bit位算出彩蛋id
                    CheckPageGuideByBits(serverPageId);
                }
            }
        }
        //从bit位计算出彩蛋引导Id,更新local
        private void CheckPageGuideByBits(long serverPageId)
        {
            // Each page value v maps to bit v - 1, and value 0 is skipped because it has no bit. A
            // mask of 5 (binary 101) marks pages 1 and 3 as finished.
            foreach (NtTutorialPageId pageType in Enum.GetValues(typeof(NtTutorialPageId)))
            {
                if ((int)pageType != 0)
                {
                    int b = (int)pageType; b--;
                    if (((serverPageId >> b) & 1) == 1)
                        SetTutorialPageIdFinished(pageType, 0, true);
                }
            }
        }
        //通过配表枚举pageId获取tutorialId
        public int GetTutorialIdByPageId(NtTutorialPageId pageId)
        {
            // A missing key gives "0", so an unvisited page reads as 0.
            int tutoriaId = int.Parse(Cute.Toolbox.SavedataManager.GetString(GetPageIdKey(pageId), "0"));
            return tutoriaId;
        }
        private string GetPageIdKey(NtTutorialPageId pageId)
        {
            // The key is the viewer ID, an underscore, then the enum name.
            string idStr = GetViewIdStr() + pageId.ToString();
            return idStr;
        }

        private string GetViewIdStr()
        {
            string idStr = Cute.Certification.ViewerId.ToString() + "_";
            return idStr;
        }

        public string GetTutorialKey(int tutorialId)
        {
            // The key is the NtTutorial_ prefix, the viewer ID, an underscore and the tutorial ID.
            string idStr = NtTutorialStr + GetViewIdStr() + tutorialId.ToString();
            return idStr;
        }
		
		/// <summary>
		/// For pages 1 to 15, each teach point of the page is written with its own id when
		/// finished, or "0" otherwise, and the page key gets the highest id seen, starting from 1.
		/// Ids 3 and 7 give step values "3" and "7" and page value "7"; a page with no entries
		/// still stores "1" when finished. Other page values write only the given tutorial's key.
		/// Save then persists the change.
		/// </summary>
		public void SetTutorialPageIdFinished(NtTutorialPageId pageId, int tutorialId, bool isFinish)
        {
			if((int)pageId > 0 && (int)pageId < 16)
			{
				List<ZenvalorTutorialData> list = GetTeachPointListByPageId(pageId);
				int maxTid = 1;
				for (int i = 0; i < list.Count; i++)
				{
					if (list[i].page_type_id == (int)pageId)
					{
						maxTid = maxTid < list[i].id ? list[i].id : maxTid;
						Cute.Toolbox.SavedataManager.SetString(GetTutorialKey(list[i].id), isFinish ? list[i].id.ToString() : "0");
					}
				}
				Cute.Toolbox.SavedataManager.SetString(GetPageIdKey(pageId), isFinish ? maxTid.ToString() : "0");
			}
			else
			{
				Cute.Toolbox.SavedataManager.SetString(GetTutorialKey(tutorialId),isFinish ? tutorialId.ToString(): "0");
			}

            Cute.Toolbox.SavedataManager.Save();
        }
	
        /// <summary>
        /// Reports the greatest width and height across child widgets. It tries UISprite, then
        /// BoxCollider, then UITexture, and stops at the first kind found; these results are at
        /// least 1. Sprites of 100x40 and 60x80 give 100 and 80, and collider sizes are cut to
        /// whole numbers.
        /// </summary>
        public void GetGameObjBoundsSize(GameObject obj, out int w, out int h)
        {
            UISprite[] atlasSprites = obj.GetComponentsInChildren<UISprite>();
            h = w = 1;
            if (atlasSprites != null && atlasSprites.Length > 0)
            {
                for (int i = 0; i < atlasSprites.Length; i++)
                {
                    w = w < atlasSprites[i].width ? atlasSprites[i].width : w;
                    h = h < atlasSprites[i].height ? atlasSprites[i].height : h;
                }
                return;
            }
            BoxCollider[] boxCollider = obj.GetComponentsInChildren<BoxCollider>();
            if (boxCollider != null && boxCollider.Length > 0)
            {
                for (int i = 0; i < boxCollider.Length; i++)
                {
                    w = w < boxCollider[i].size.x ? (int)boxCollider[i].size.x : w;
                    h = h < boxCollider[i].size.y ? (int)boxCollider[i].size.y : h;
                }
                return;
            }
            UITexture[] uiTextures = obj.GetComponentsInChildren<UITexture>();
            if (uiTextures != null && uiTextures.Length > 0)
            {
                for (int i = 0; i < uiTextures.Length; i++)
                {
                    w = w < uiTextures[i].width ? uiTextures[i].width : w;
                    h = h < uiTextures[i].height ? uiTextures[i].height : h;
                }
                return;
            }
            //sprite 的距离算高度
            Vector3 bundleCenter = Vector3.zero;
            // Last resort: the union of all renderer bounds. Starting the Bounds at the average
            // renderer center instead of the origin keeps the origin out of the box; with no
            // renderers the size is 0x0.
            Renderer[] renderers = obj.transform.GetComponentsInChildren<Renderer>();
            foreach (Renderer render in renderers)
            {
                bundleCenter += render.bounds.center;
            }
            if (renderers.Length > 0)
            {
                bundleCenter /= renderers.Length;
            }
            Bounds bounds = new Bounds(bundleCenter, Vector3.zero);
            foreach (Renderer render in renderers)
            {
                bounds.Encapsulate(render.bounds);
            }
            w = (int)bounds.size.x;
            h = (int)bounds.size.y;
        }
        //时间戳
        public string GetTimeStamp(DateTime curTime)
        {
            // The epoch is moved to local time, so a local curTime yields milliseconds since the
            // Unix epoch, rounded half away from zero and returned as a decimal string.
            DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1, 0, 0, 0, 0));
            string timestamp = Math.Round(curTime.Subtract(startTime).TotalMilliseconds, MidpointRounding.AwayFromZero).ToString();
            return timestamp;
        }

        //获取一动态obj的路径
        private void GetGameobjFullPath(GameObject obj)
        {
            Transform curNode = obj.transform;
            string hierPath = "";
            while (curNode.parent != null)
            {
                hierPath = curNode.name + hierPath;
                hierPath = "/" + hierPath;
                curNode = curNode.parent;
            }
            hierPath = curNode.name + hierPath;
        }

        public void CheckMoustClickObj()
        {
            // On a left-button press, this casts a ray of up to 100 units from the UI camera
            // through the cursor and passes each hit object that has a UIButton to
            // GetGameobjFullPath.
            if (Input.GetMouseButtonDown(0) && UIManager.GetInstance() != null)
            {
                UnityEngine.Camera cam = UIManager.GetInstance().getCamera();
                if (cam != null)
                {
                    RaycastHit[] rys = Physics.RaycastAll(cam.ScreenPointToRay(Input.mousePosition), 100f);
                    if (rys != null && rys.Length > 0)
                    {
                        for (int i = 0; i < rys.Length; i++)
                        {
                            if (rys[i].collider.gameObject != null)
                            {
                                if (rys[i].collider.gameObject.GetComponent<UIButton>() != null)
                                {
                                    GetGameobjFullPath(rys[i].collider.gameObject);
                                }
                            }
                        }
                    }
                }
            }
        }

    }

}
