/*
 * Paged picker for area codes laid out on three grids. grid2 shows the current page, grid1 the
 * previous page and grid3 the next page, so sliding pageParent brings a neighbouring page into
 * view. Init stores the current selection and lifts the panel depths above the parent dialog.
 * Start then builds the list in CSV order, opens on the page holding the selection, and draws the
 * page. Tapping a row changes curAreaCode and curName and redraws. The arrow buttons and
 * horizontal drags move one page at a time, wrapping around at both ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class NtChooseArea : MonoBehaviour
{
	/// <summary>
	/// Must run before Start, because initPage uses curAreaCode and curName to choose the opening
	/// page.
	/// </summary>
	public void Init(int areaCode, string name, DialogBase parent)
	{
		this.curAreaCode = areaCode;
		this.curName = name;
		foreach (UIPanel panel in base.GetComponentsInChildren<UIPanel>())
		{
			// Each child panel's depth is offset by the parent dialog's depth, so this picker
			// draws above that dialog.
			panel.depth += parent.GetPanelDepth();
		}
	}

	private void Start()
	{
		this.initUI();
		this.updateUI();
	}

	private void initUI()
	{
		this.initPage();
		this.initEventListener();
	}

	private void initPage()
	{
		this.curPageNo = 1;
		this.codeList.Clear();
		foreach (AreaCodeInfo areaCodeInfo in AreaCodeInfo.AreaCodeInfoDic.Values)
		{
			this.codeList.Add(areaCodeInfo);
		}
		foreach (AreaCodeInfo areaCodeInfo in AreaCodeInfo.infoList)
		{
			this.codeList.Add(areaCodeInfo);
		}
		// Merging the dictionary with infoList and sorting by orderNum restores the CSV row order,
		// duplicate codes included.
		this.codeList = (from info in this.codeList
		orderby info.orderNum
		select info).ToList<AreaCodeInfo>();
		for (int i = 0; i < this.codeList.Count; i++)
		{
			// Both code and name are compared because one code can appear on several rows. With 8
			// items per page, a match at index 9 gives page 9/8+1 = 2.
			if (this.curAreaCode == this.codeList[i].AreaCode && this.curName == this.codeList[i].GetName())
			{
				this.curPageNo = i / this.MAX_ITEM_PAGE + 1;
				break;
			}
		}
		// Ceiling division: 17 items give 2 + min(1, 1) = 3 pages, 16 items give 2 + 0 = 2 pages,
		// and an empty list gives 0 pages.
		this.totalPageNo = this.codeList.Count / this.MAX_ITEM_PAGE + Math.Min(1, this.codeList.Count % this.MAX_ITEM_PAGE);
		if (this.totalPageNo > 1)
		{
			this.btnLeft.SetActive(true);
			this.btnRight.SetActive(true);
			return;
		}
		this.btnLeft.SetActive(false);
		this.btnRight.SetActive(false);
	}

	private void initEventListener()
	{
		UIEventListener.Get(this.btnLeft).onClick = new UIEventListener.VoidDelegate(this.onClickPrevPage);
		UIEventListener.Get(this.btnRight).onClick = new UIEventListener.VoidDelegate(this.onClickNextPage);
		UIEventListener.Get(this.btnDrag).onDrag = new UIEventListener.VectorDelegate(this.onDragPage);
		UIEventListener.Get(this.btnDrag).onDragEnd = new UIEventListener.VoidDelegate(this.onDragPageEnd);
	}

	private void updateUI()
	{
		this.CurPage.text = this.curPageNo + "/" + this.totalPageNo;
		int childCount = this.grid1.transform.childCount;
		// Every row is hidden first, so leftover rows from a fuller page do not stay visible.
		// Existing children are reused, and item1 is cloned only when the grid has fewer rows than
		// needed.
		for (int i = 0; i < childCount; i++)
		{
			this.grid1.transform.GetChild(i).gameObject.SetActive(false);
		}
		// Start index of the previous page. On page 1 this is negative, so it wraps to the last
		// page; with 3 pages that is (3-1)*8 = 16. With 0 pages it stays negative, and the loop
		// below draws nothing.
		int num = (this.curPageNo - 2) * this.MAX_ITEM_PAGE;
		if (num < 0)
		{
			num = (this.totalPageNo - 1) * this.MAX_ITEM_PAGE;
		}
		for (int j = 0; j < this.MAX_ITEM_PAGE; j++)
		{
			if (num >= this.codeList.Count || num < 0)
			{
				break;
			}
			GameObject row;
			if (j < childCount)
			{
				row = this.grid1.transform.GetChild(j).gameObject;
			}
			else
			{
				row = NGUITools.AddChild(this.grid1.gameObject, this.item1);
			}
			row.SetActive(true);
			row.name = j.ToString();
			this.updateItem(row.transform, this.codeList[num]);
			num++;
		}
		this.grid1.Reposition();
		int childCount2 = this.grid2.transform.childCount;
		for (int k = 0; k < childCount2; k++)
		{
			this.grid2.transform.GetChild(k).gameObject.SetActive(false);
		}
		num = (this.curPageNo - 1) * this.MAX_ITEM_PAGE;
		for (int l = 0; l < this.MAX_ITEM_PAGE; l++)
		{
			if (num >= this.codeList.Count)
			{
				break;
			}
			GameObject row;
			if (l < childCount2)
			{
				row = this.grid2.transform.GetChild(l).gameObject;
			}
			else
			{
				row = NGUITools.AddChild(this.grid2.gameObject, this.item2);
			}
			row.SetActive(true);
			row.name = l.ToString();
			this.updateItem(row.transform, this.codeList[num]);
			num++;
		}
		this.grid2.Reposition();
		int childCount3 = this.grid3.transform.childCount;
		for (int m = 0; m < childCount3; m++)
		{
			this.grid3.transform.GetChild(m).gameObject.SetActive(false);
		}
		// Start index of the next page. Past the end of the list it wraps to index 0, the first
		// page.
		num = this.curPageNo * this.MAX_ITEM_PAGE;
		if (num >= this.codeList.Count)
		{
			num = 0;
		}
		for (int n = 0; n < this.MAX_ITEM_PAGE; n++)
		{
			if (num >= this.codeList.Count)
			{
				break;
			}
			GameObject row;
			if (n < childCount3)
			{
				row = this.grid3.transform.GetChild(n).gameObject;
			}
			else
			{
				row = NGUITools.AddChild(this.grid3.gameObject, this.item3);
			}
			row.SetActive(true);
			row.name = n.ToString();
			this.updateItem(row.transform, this.codeList[num]);
			num++;
		}
		this.grid3.Reposition();
	}

	private void updateItem(Transform parent, AreaCodeInfo info)
	{
		UILabel nameLabel = parent.Find("lable").GetComponent<UILabel>();
		GameObject selectedMark = parent.Find("imgSelected").gameObject;
		GameObject button = parent.Find("btn").gameObject;
		nameLabel.text = info.GetName();
		// The selection mark also matches on both code and name, so only the chosen duplicate is
		// marked.
		if (this.curAreaCode == info.AreaCode && this.curName == info.GetName())
		{
			selectedMark.SetActive(true);
		}
		else
		{
			selectedMark.SetActive(false);
		}
		// The click handler is reassigned on every redraw, so a reused row always selects the
		// entry it currently shows.
		UIEventListener.Get(button).onClick = delegate(GameObject a)
		{
			this.curAreaCode = info.AreaCode;
			this.curName = info.GetName();
			this.updateUI();
		};
		// Rows forward drags too, so dragging across a row turns the page just as dragging the
		// background does.
		UIEventListener.Get(button).onDrag = new UIEventListener.VectorDelegate(this.onDragPage);
		UIEventListener.Get(button).onDragEnd = new UIEventListener.VoidDelegate(this.onDragPageEnd);
	}

	private void onClickPrevPage(GameObject btn)
	{
		if (this.totalPageNo <= 1)
		{
			return;
		}
		this.curPageNo--;
		if (this.curPageNo <= 0)
		{
			this.curPageNo = this.totalPageNo;
		}
		// If a slide is still running, the page is redrawn at once. Its finish callback still
		// redraws with the latest curPageNo.
		if (this.switchingPage)
		{
			this.updateUI();
		}
		this.switchingPage = true;
		// pageParent is snapped to zero and slid 729 units to the right over 0.3 s. On finish it
		// is reset to zero and redrawn, so the centre grid then shows the new page.
		this.pageParent.transform.localPosition = Vector3.zero;
		TweenPosition.Begin(this.pageParent, 0.3f, Vector3.right * 729f).SetOnFinished(delegate
		{
			this.switchingPage = false;
			this.pageParent.transform.localPosition = Vector3.zero;
			this.updateUI();
		});
	}

	private void onClickNextPage(GameObject btn)
	{
		if (this.totalPageNo <= 1)
		{
			return;
		}
		this.curPageNo++;
		if (this.curPageNo > this.totalPageNo)
		{
			this.curPageNo = 1;
		}
		if (this.switchingPage)
		{
			this.updateUI();
		}
		this.switchingPage = true;
		this.pageParent.transform.localPosition = Vector3.zero;
		TweenPosition.Begin(this.pageParent, 0.3f, Vector3.left * 729f).SetOnFinished(delegate
		{
			this.switchingPage = false;
			this.pageParent.transform.localPosition = Vector3.zero;
			this.updateUI();
		});
	}

	private void onDragPage(GameObject btn, Vector2 delta)
	{
		// dragingPage latches until onDragPageEnd, so one drag gesture turns at most one page. A
		// leftward delta goes to the next page, and anything else goes to the previous page.
		if (!this.dragingPage)
		{
			this.dragingPage = true;
			if (delta.x < 0f)
			{
				this.onClickNextPage(null);
				return;
			}
			this.onClickPrevPage(null);
		}
	}

	private void onDragPageEnd(GameObject btn)
	{
		this.dragingPage = false;
	}

	public GameObject pageParent;

	public UIGrid grid1;

	public GameObject item1;

	public UIGrid grid2;

	public GameObject item2;

	public UIGrid grid3;

	public GameObject item3;

	public GameObject btnLeft;

	public GameObject btnRight;

	public GameObject btnDrag;

	public string curName;

	public UILabel CurPage;

	private int MAX_ITEM_PAGE = 8;

	private int curPageNo;

	private int totalPageNo;

	private bool switchingPage;

	private bool dragingPage;

	private List<AreaCodeInfo> codeList = new List<AreaCodeInfo>();

	/// <summary>
	/// Serves as the preselected code when Init is not called.
	/// </summary>
	public int curAreaCode = 86;
}
