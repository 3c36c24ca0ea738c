/*
 * A popup that lists the viewer ids stored for the current server's URL. Clicking a row hands that
 * id to the account input and hides the popup. Start looks up the grid, the template row and the
 * mask, hooks the mask click to Close, fills the list and publishes the instance through
 * debugViewer. UpdateUI reuses the grid's existing children and clones the template only for extra
 * rows.
 */
using Cute;
using BrivoRix.Unity3d;
using System.Collections.Generic;
using UnityEngine;
using Wizard;

public class DebugViewerIDListView : MonoBehaviour {
    public static DebugViewerIDListView debugViewer;

    private List<ViewIDListInfo> infoList = new List<ViewIDListInfo>();
    private GameObject maskBG;
    private UIGrid grid;
    private GameObject unit;
    private bool inited = false;

    private void Start() {
        Init();
        InitEventListener();
        UpdateUI();
        debugViewer = this;
    }

    public void RequireData() {
        UpdateUI();
    }

    public void Init() {
        grid = transform.Find("ScrollView").Find("Grid").GetComponent<UIGrid>();
        // The first grid child serves both as the clone template and as the first row, so the grid
        // must hold at least one child.
        unit = grid.GetChild(0).gameObject;
        maskBG = transform.Find("maskBG").gameObject;
        inited = true;
    }

    public void UpdateUI() {
        var json = ViewListTask.GetViewIDList(Toolbox.ServerListManager.CurServerInfo.URLAddress);
        if(json != null) {
            infoList = json;
        }else {
            // If no list is stored for this URL, the list is emptied so that every row ends up
            // hidden.
            infoList.Clear();
        }
        

        // All rows are hidden first, so leftovers beyond the new count stay hidden. For example,
        // with 5 children and 3 entries, rows 0 to 2 are reused and rows 3 and 4 stay hidden; with
        // 7 entries, all 5 are reused and 2 are cloned.
        int count = grid.transform.childCount;
        for(int i = 0; i < count; i++) {
            grid.transform.GetChild(i).gameObject.SetActive(false);
        }

        for(int i = 0; i < infoList.Count; i++) {
            var info = infoList[i];
            GameObject itemObj;
            if(i < count) {
                itemObj = grid.transform.GetChild(i).gameObject;
            }else {
                itemObj = NGUITools.AddChild(grid.gameObject, unit);
            }
            itemObj.name = i.ToString();
            itemObj.SetActive(true);
            UpdateItem(itemObj.transform, info);
        }

        grid.Reposition();
    }

    public void UpdateItem(Transform parent, ViewIDListInfo info) {
        // The id is held in a local so that each row's click closure sets the id of its own row.
        var viewid = info.ViewerID;
        parent.Find("txtTitle").GetComponent<UILabel>().text = info.KeyName;
        parent.Find("txtSubTitle").GetComponent<UILabel>().text = info.ViewerID;
        var check = parent.Find("imgCheck").gameObject;
        UIEventListener.Get(parent.gameObject).onClick = (GameObject obj) => {
            DebugAccountInput.GetInstance().SetViewerID(viewid);
            gameObject.SetActive(false);
        };

        // ViewerID must be integer text, or int.Parse throws a FormatException and the row is left
        // half filled.
        if (DebugAccountInput.GetInstance().GetViewerID() == int.Parse(viewid)) {
            check.SetActive(true);
        }
        else {
            check.SetActive(false);
        }
    }

    public void InitEventListener() {
        UIEventListener.Get(maskBG).onClick = Close;
    }

    public void Close(GameObject btn) {
        gameObject.SetActive(false);
    }
}
