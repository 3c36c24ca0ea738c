/*
 * Reusable debug pop-up list. Callers fill the public itemList, titleStr and CurIndex, and Start
 * caches the child widgets and draws the rows. Rows are cloned from the grid's first child and
 * named by their index. Each click parses that name back to set CurIndex, shows that item's
 * description, redraws the check marks and invokes OnClickItemCallback.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemData
{
	public string titleStr = "";
	public string subTitleStr = "";
    public string otherStr = "";
	public string desStr = "";
}

public class DebugScrollViewBase : MonoBehaviour 
{
    public string titleStr = "";
	public string curDesStr = "";

    private UILabel txtTitle;
    private GameObject maskBG;
    private GameObject btnClose;

    private UIScrollView scrollView;
    private UIGrid grid;
    private GameObject item;

	private UILabel txtCurDes;
    public	List<ItemData> itemList = new List<ItemData>();

    public int CurIndex = 0;
	
	public System.Action OnClickItemCallback;

    protected void Start()
    {
        txtTitle = transform.Find("txtTitle").GetComponent<UILabel>();

		txtCurDes = transform.Find("txtDes").GetComponent<UILabel>();

        maskBG = transform.Find("maskBG").gameObject;
        btnClose = transform.Find("btnClose").gameObject;

        Transform scrollTF = transform.Find("ScrollView");

        scrollView = scrollTF.GetComponent<UIScrollView>();
        grid = scrollTF.Find("Grid").GetComponent<UIGrid>();

        //获取模板
        item = grid.GetChild(0).gameObject;

        //init
        InitEventListener();

        UpdateUI();
    }

    public void InitEventListener()
    {
        UIEventListener.Get(maskBG).onClick = Close;
        UIEventListener.Get(btnClose).onClick = Close;
    }

    public void UpdateUI()
    {
        txtTitle.text = titleStr;
        // An out-of-range CurIndex leaves the description label unchanged instead of throwing.
        if (itemList.Count > CurIndex)
        {
		    txtCurDes.text = itemList[CurIndex].desStr;
        }

        UpdateScrollView();
	}

    public void UpdateScrollView()
    {
        int childCount = grid.transform.childCount;
        // Every existing row is hidden first, so rows beyond the current item count stay hidden.
        // Example: with 3 children and 5 items, children 0 to 2 are reused and 2 new clones are
        // added; with 5 children and 3 items, children 3 and 4 stay inactive.
        for(int i = 0; i < childCount; i++)
        {
            grid.transform.GetChild(i).gameObject.SetActive(false);
        }

        int count = itemList.Count;
        for (int i = 0; i < count; i++)
        {
            GameObject itemGO;
            if (i < childCount)
            {
                itemGO = grid.transform.GetChild(i).gameObject;
            }
            else
            {
                itemGO = NGUITools.AddChild(grid.gameObject, item);
            }

            // The index in the name is what OnClickItem and UpdateItem parse, so row names must
            // stay plain integers.
            itemGO.name = i.ToString();

            itemGO.SetActive(true);
            UpdateItem(itemGO, itemList[i]);
        }

        grid.Reposition();
    }

    public void UpdateItem(GameObject go,ItemData itemInfo)
    {
        Transform goTF = go.transform;

        GameObject btn = go;

        UILabel txtTitle = goTF.Find("txtTitle").GetComponent<UILabel>();
        UILabel txtSubTitle = goTF.Find("txtSubTitle").GetComponent<UILabel>();
        UILabel txtSubOther = goTF.Find("txtSubOther").GetComponent<UILabel>();

        GameObject imgCheck = goTF.Find("imgCheck").gameObject;

        //设置事件回调
        UIEventListener.Get(btn).onClick = OnClickItem;

        txtTitle.text = itemInfo.titleStr;
        txtSubTitle.text = itemInfo.subTitleStr;
        txtSubOther.text = itemInfo.otherStr;

        if (CurIndex == int.Parse(go.name))
        {
            imgCheck.SetActive(true);
        }
        else
        {
            imgCheck.SetActive(false);
        }
	}

    public void OnClickItem(GameObject btn)
    {
        int index = int.Parse(btn.name);

        CurIndex = index;

		txtCurDes.text = itemList[CurIndex].desStr;

        // The whole list is redrawn so the check mark moves to the new row.
        UpdateScrollView();

        if(OnClickItemCallback != null)
        {
            OnClickItemCallback();
        }
    }

    public void Close(GameObject btn)
    {
        gameObject.SetActive(false);
    }
}
