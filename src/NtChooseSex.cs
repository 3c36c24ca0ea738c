/*
 * Shows a paged picker of sex entries as a carousel of three grids holding the previous, current
 * and next page. initPage builds the list and the page count, and updateUI fills the grids around
 * curPageNo with wraparound. Page buttons or drags slide pageParent and redraw once the slide
 * ends. Clicking an entry stores its texture name in curIndex and redraws, which moves the check
 * mark.
 */
using static Cute.Toolbox;
using System.Collections.Generic;
using Cute;
using UnityEngine;
using Wizard;
using System;

public class NtChooseSex : MonoBehaviour
{
    /// <summary>
    /// Holds the SexTextureName of the selected entry; set it through Init before Start so that the
    /// opening page contains the selection.
    /// </summary>
    public string curIndex = "";
    /// <summary>
    /// Entries per page, and so per grid.
    /// </summary>
    private int MAX_ITEM_PAGE = 8;
	private List<NtSexInfo> sexList = new List<NtSexInfo>();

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
	public UILabel CurPage;

	private int curPageNo;
	private int totalPageNo;
	private bool switchingPage = false;
	private bool dragingPage = false;

    public void Init(string index)
    {
        this.curIndex = index;
    }

	// Use this for initialization
	private void Start ()
	{
		this.initUI();
		this.updateUI();
	}

	private void initUI()
	{
		UIManager.GetInstance().AttachAtlas(this.gameObject); 
		this.initPage();
		this.initEventListener();
	}

	private void initPage()
	{
		curPageNo = 1;
		this.sexList.Clear();

		//选择 无性别
		NtSexInfo ni = new NtSexInfo();
		// The first entry stands for no sex: ID -1 and no texture, so updateItem shows its label
		// instead of an image.
		ni.SexID = -1;
		ni.SexTextureName = "";
		this.sexList.Add(ni);

		//选择其他自定义
		foreach(NtSexInfo info in NtSexInfo.SexInfoDic.Values)
		{
			this.sexList.Add(info);
		}

		//找到当前favorite的页数
		for(int i=0; i<sexList.Count; ++i)
		{
			if (curIndex.Equals(sexList[i].SexTextureName))
			{
				// Page numbers start at 1; for example, the entry at list position 9 gives 9 / 8 +
				// 1 = page 2.
				curPageNo = i / MAX_ITEM_PAGE + 1;
				break;
			}
		}

		//总页数
		totalPageNo = sexList.Count / MAX_ITEM_PAGE + Math.Min(1, sexList.Count % MAX_ITEM_PAGE);

		if (totalPageNo > 1)
		{
			btnLeft.SetActive(true);
			btnRight.SetActive(true);
		}
		else
		{
			btnLeft.SetActive(false);
			btnRight.SetActive(false);
		}
	}

	private void initEventListener()
	{
		UIEventListener.Get(btnLeft).onClick = onClickPrevPage;
		UIEventListener.Get(btnRight).onClick = onClickNextPage;
		UIEventListener.Get(btnDrag).onDrag = onDragPage;
		UIEventListener.Get(btnDrag).onDragEnd = onDragPageEnd;
	}

	private void updateUI()
	{
		this.CurPage.text = curPageNo + "/" + totalPageNo;

		// Every existing child is hidden first. The loop below reactivates only the children it
		// fills, reusing them by position and cloning the item template when it runs out.
		int childNum = grid1.transform.childCount;
		for(int i=0; i<childNum; ++i)
		{
			grid1.transform.GetChild(i).gameObject.SetActive(false);
		}

		// Previous page, wrapping to the last one from page 1: with 3 pages, (1 - 2) * 8 = -8
		// becomes (3 - 1) * 8 = 16.
		int index = (curPageNo - 2) * MAX_ITEM_PAGE;
		if(index < 0)
		{
			index = (totalPageNo - 1) * MAX_ITEM_PAGE;
		}
		for(int i=0;i<MAX_ITEM_PAGE && index < this.sexList.Count && index >= 0;++i, ++index)
		{
			GameObject child;
			if(i < childNum)
			{
				child = grid1.transform.GetChild(i).gameObject;
			}
			else
			{
				child = NGUITools.AddChild(grid1.gameObject, item1);
			}
			child.SetActive(true);
			child.name = i.ToString();
			this.updateItem(child.transform, this.sexList[index]);
		}
		grid1.Reposition();

		childNum = grid2.transform.childCount;
		for(int i=0; i<childNum; ++i)
		{
			grid2.transform.GetChild(i).gameObject.SetActive(false);
		}

		index = (curPageNo - 1) * MAX_ITEM_PAGE;
		for(int i=0;i<MAX_ITEM_PAGE && index < this.sexList.Count;++i, ++index)
		{
			GameObject child;
			if(i < childNum)
			{
				child = grid2.transform.GetChild(i).gameObject;
			}
			else
			{
				child = NGUITools.AddChild(grid2.gameObject, item2);
			}
			child.SetActive(true);
			child.name = i.ToString();
			this.updateItem(child.transform, this.sexList[index]);
		}
		grid2.Reposition();

		childNum = grid3.transform.childCount;
		for(int i=0; i<childNum; ++i)
		{
			grid3.transform.GetChild(i).gameObject.SetActive(false);
		}

		// Next page, wrapping to the first: on page 3 of 3, index 24 is past the end and restarts
		// at 0. With a single page, both side grids repeat the current page.
		index = curPageNo * MAX_ITEM_PAGE;
		if (index >= this.sexList.Count)
		{
			index = 0;
		}
		for(int i=0;i<MAX_ITEM_PAGE && index < this.sexList.Count;++i, ++index)
		{
			GameObject child;
			if(i < childNum)
			{
				child = grid3.transform.GetChild(i).gameObject;
			}
			else
			{
				child = NGUITools.AddChild(grid3.gameObject, item3);
			}
			child.SetActive(true);
			child.name = i.ToString();
			this.updateItem(child.transform, this.sexList[index]);
		}
		grid3.Reposition();
	}

	private void updateItem(Transform parent, NtSexInfo info)
	{
		// The item template must have children named lable, imgSelected, img and btn.
		GameObject lbl = parent.Find("lable").gameObject;
		GameObject imgChecked = parent.Find("imgSelected").gameObject;
		UISprite img = parent.Find("img").GetComponent<UISprite>();
		GameObject btn = parent.Find("btn").gameObject;

		img.spriteName = info.SexTextureName + "_m";

		if(curIndex.Equals(info.SexTextureName))
		{
			imgChecked.SetActive(true);
		}
		else
		{
			imgChecked.SetActive(false);
		}

		if(string.IsNullOrEmpty(info.SexTextureName))
		{
			lbl.SetActive(true);
			img.gameObject.SetActive(false);
		}
		else
		{
			lbl.SetActive(false);
			img.gameObject.SetActive(true);
		}

		// The lambda captures this entry, so each button selects its own entry. The drag handlers
		// let a drag that starts on an item still turn pages.
		UIEventListener.Get(btn).onClick = (GameObject go)=>
		{
			curIndex = info.SexTextureName;
			updateUI();
		};
		UIEventListener.Get(btn).onDrag = onDragPage;
		UIEventListener.Get(btn).onDragEnd = onDragPageEnd;
	}

	private void onClickPrevPage(GameObject btn)
	{
		//没有上一页
		if (totalPageNo <= 1)
		{
			return;
		}

		//判断要显示的页数
		curPageNo--;
		if (curPageNo <= 0)
		{
			curPageNo = totalPageNo;
		}

		//翻页过程中连续按按钮
		if (this.switchingPage == true)
		{
			// A click during a running slide redraws right away, so the grids are rebuilt around
			// the new page before the next slide starts from zero.
			updateUI();
		}

		//正在翻页
		this.switchingPage = true;

		//动画设定
		pageParent.transform.localPosition = Vector3.zero;
		// Slides right by 729 units over 0.3 s to bring the previous page into view, then snaps
		// back to zero and redraws so that the centre grid shows the new page.
		TweenPosition.Begin(pageParent, 0.30f, Vector3.right * 729f).SetOnFinished(
			()=>{
				this.switchingPage = false;
				pageParent.transform.localPosition = Vector3.zero;
				updateUI();
			});
	}

	private void onClickNextPage(GameObject btn)
	{
		//没有下一页
		if (totalPageNo <= 1)
		{
			return;
		}

		//判断要显示的页数
		curPageNo++;
		if (curPageNo > totalPageNo)
		{
			curPageNo = 1;
		}

		//翻页过程中连续按按钮
		if (this.switchingPage == true)
		{
			updateUI();
		}

		//正在翻页
		this.switchingPage = true;

		//动画设定
		pageParent.transform.localPosition = Vector3.zero;
		TweenPosition.Begin(pageParent, 0.30f, Vector3.left * 729f).SetOnFinished(
			()=>{
				this.switchingPage = false;
				pageParent.transform.localPosition = Vector3.zero;
				updateUI();
			});
	}

	private void onDragPage(GameObject btn, Vector2 delta)
	{
		// One drag gesture turns only one page; onDragPageEnd clears the flag for the next drag.
		if (dragingPage != true)
		{
			this.dragingPage = true;
			// Dragging left (negative x) goes forward; anything else goes back.
			if (delta.x < 0f)
			{
			   this.onClickNextPage(null);
			}
			else
			{
			   this.onClickPrevPage(null);
			}
		}
	}

	private void onDragPageEnd(GameObject btn)
	{
		this.dragingPage = false;
	}
}
