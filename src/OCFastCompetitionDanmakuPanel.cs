/*
 * Queues incoming bullet-comment messages and animates them as NGUI labels, either in horizontal
 * rows scrolling right to left or in one GM lane moving upward from the GM parent's origin.
 * AddDanmaku puts each message at the front of DanmakuDataList with a possibly delayed createTime.
 * Update walks that list from the back, asks GetDanmakuItemView for a row with room, then reuses a
 * pooled label or clones TxtItem and starts its tweens. Rows keep a live count and their latest
 * label per speed, and tween finish callbacks undo both. InitDanmaku builds the rows a frame after
 * InitUI, and ClearDanmaku resets all of it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenvalor;

public class OCFastCompetitionDanmakuPanel : MonoBehaviour
{
    public GameObject ObjDanmaku;
    public UIWidget ObjRect;
    public UILabel TxtItem;

    public GameObject ObjNormalDanmakuParent;
    public GameObject ObjGMDanmakuParent;

    /// <summary>
    /// Text rows created in InitDanmaku, with index 0 the topmost row; it stays null until that
    /// coroutine has run, one frame after InitUI.
    /// </summary>
    private List<DanmakuItemUI> TxtDanmakuList;
    private DanmakuItemUI GMTxtDanmaku;
    /// <summary>
    /// Hidden labels ready for reuse; Update takes from index 0, while finish callbacks and
    /// ClearDanmaku append.
    /// </summary>
    private List<UILabel> DanmakuLabelPool;
    /// <summary>
    /// Pending messages, with the newest inserted at index 0, so the oldest sit at the end where
    /// Update starts scanning.
    /// </summary>
    private List<DanmakuItemData> DanmakuDataList;
    /// <summary>
    /// Labels currently on screen; the normal finish callback pools only labels still listed here.
    /// </summary>
    private List<GameObject> DanmakuRunningObj;

    private int totalLengthInRow = 0;

    private int totalRow = 0;

    private int gmTotalRow = 0;

    /// <summary>
    /// Upper bound on how many labels Update starts in one frame.
    /// </summary>
    private int showInOneFrame = 1;

    /// <summary>
    /// Seconds after createTime that a message may wait for a row; past that, GetDanmakuItemView
    /// lets it share a crowded row and Update drops it if it is still unplaced.
    /// </summary>
    private int waitTime = 30;//等待弹幕

    /// <summary>
    /// A timed-out message only joins a row that holds fewer labels than this.
    /// </summary>
    private int maxRowDanmaku = 3;//一行弹幕数量限制

    public float showTime = 1;//弹幕播放时间

    private const int WidthPixel = 30; //每个文字所占的宽度

    private const int HeightPixel = 30; //每排弹幕间隔

    private const int StartHeightPixel = 60; //弹幕显示区域的开始高度

    private const int GMHeightPixel = 50;

    private int screenWidth;

    private int screenHeight;

    /// <summary>
    /// Recomputed on every AddDanmaku call: 0 in either socket mode, otherwise parsed from system
    /// text, with 5 as the fallback.
    /// </summary>
    private int danmuFreshTime;//0~danmu_fresh_time随机一个延迟时间

    /// <summary>
    /// Frame counter and accumulated seconds behind the running average fps in Update; both are
    /// reset on low fps and in ClearDanmaku.
    /// </summary>
    int count;

    float deltaTime;

    float totalTime;

    void Start()
    {
        InitUI();
    }

    void Update()
    {
        count++;
        deltaTime += Time.deltaTime;
        // This is the average over every frame since the last reset, not the rate of the latest
        // frame alone.
        float fps = count / deltaTime;
        float ms = deltaTime * 1000.0f / count;
        string sFPS = string.Format(" 当前每帧渲染间隔：{0:0.0} ms ({1:0.} 帧每秒)", ms, fps);
        if (deltaTime - totalTime > 1.0f)
        {
            totalTime += 1;
        }

        // Example: 20 frames over 2.0 s gives 10 fps, which is under 15, so nothing is placed this
        // frame and averaging starts over.
        if (fps < 15)
        {
            count = 0;
            deltaTime = 0;
            return;
        }
        int nCount = DanmakuDataList.Count;
        if (nCount > 0)
        {
            // j walks back from the oldest message, and i counts only placed ones, so skipped or
            // blocked messages don't use up the per-frame allowance. RemoveAt(j) is safe because
            // indexes below j don't shift.
            for (int i = 0, j = nCount - 1; j >= 0 && i < showInOneFrame; j--)
            {
                DanmakuItemData data = DanmakuDataList[j];
                float time = Time.time;
                // Messages whose random delay hasn't elapsed stay queued.
                if (data.createTime > time)
                {
                    continue;
                }

                DanmakuItemUI itemView = GetDanmakuItemView(data);
                if(itemView != null)
                {
                    i++;
                    UILabel item;
                    DanmakuDataList.RemoveAt(j);
                    // A label is reused from the front of the pool; otherwise a new child of
                    // ObjDanmaku is cloned from TxtItem.
                    if (DanmakuLabelPool.Count > 0)
                    {
                        item = DanmakuLabelPool[0];
                        DanmakuLabelPool.RemoveAt(0);
                    }
                    else
                    {
                        item = NGUITools.AddChild(ObjDanmaku, TxtItem.gameObject).GetComponent<UILabel>();
                    }

                    // The label now counts against its row; the matching decrement is in a finish
                    // callback or in ClearDanmaku.
                    itemView.danmakuCount++;

                    item.text = data.content;
                    item.color = data.strColor;
                    // The label's first child is shown only for GM messages, so the template needs
                    // at least one child.
                    item.transform.GetChild(0).gameObject.SetActive(data.isGM);
                    MonoUtils.SetActive(item, true);
                    item.alpha = 1;
                    this.DanmakuRunningObj.Add(item.gameObject);

                    // GM labels draw above normal ones (depth 999 against 100) and sit under their
                    // own parent, so hiding ObjNormalDanmakuParent leaves them visible.
                    if (data.isGM)
                    {
                        item.depth = 999;
                        item.transform.parent = ObjGMDanmakuParent.transform;
                        item.pivot = UIWidget.Pivot.Top;
                        item.transform.localPosition = itemView.gmStartPos;
                        // A fade left enabled from an earlier use would fight the alpha reset
                        // above, so it is switched off.
                        TweenAlpha ta = item.GetComponent<TweenAlpha>();
                        if (ta != null)
                        {
                            ta.enabled = false;
                        }

                        // For GM messages the speed value is used directly as the tween duration
                        // in seconds, which is 9 for every GM message from AddDanmaku. After the
                        // move, a 0.5 s fade runs; then the label returns to the pool and stops
                        // being the lane's latest, unless something newer has replaced it.
                        TweenPosition.Begin(item.gameObject, data.speed, itemView.gmEndPos).SetOnFinished(delegate ()
                        {
                            ta = TweenAlpha.Begin(item.gameObject, 0.5f, 0);
                            ta.SetOnFinished(delegate ()
                            {
                                MonoUtils.SetActive(item, false);
                                itemView.danmakuCount--;
                                DanmakuLabelPool.Add(item);
                                DanmakuRunningObj.Remove(item.gameObject);
                                if (itemView.lastDanmakuDic[data.speed] == item)
                                {
                                    itemView.lastDanmakuDic[data.speed] = null;
                                }
                            });
                        });
                    }
                    else
                    {
                        item.depth = 100;
                        item.transform.parent = ObjNormalDanmakuParent.transform;
                        item.pivot = UIWidget.Pivot.TopLeft;
                        item.transform.localPosition = itemView.startPos;
                        TweenAlpha ta = item.GetComponent<TweenAlpha>();
                        if (ta != null)
                        {
                            ta.enabled = false;
                        }

                        // The end x puts the text's right edge past the left edge: for width 1200
                        // and a 5-character message, -600 - 150 = -750.
                        Vector3 endPos = new Vector3(-screenWidth / 2f - data.content.Length * WidthPixel, itemView.startPos.y, 0);
                        float speed = data.speed; 
                        // The duration works out to distance × speed ÷ screenWidth. Continuing the
                        // example with speed 15: start x 600, distance 1350, time2 80, duration
                        // about 16.9 s. An 11-character message at speed 6 covers 1530 in 7.65 s.
                        float time2 = screenWidth / speed;
                        float duration = Mathf.Abs(endPos.x - itemView.startPos.x)/time2;
                        if (itemView.lastDanmakuDic.ContainsKey(data.speed))
                        {
                            UILabel lastDanmaku = itemView.lastDanmakuDic[data.speed];
                            if(lastDanmaku != null)
                            {
                                if (lastDanmaku.gameObject.activeInHierarchy)
                                {
                                    if (lastDanmaku.GetComponentsInChildren<UILabel>(true).Length < 1)
                                    {
                                        lastDanmaku.GetComponent<TweenPosition>().enabled = false;
                                        lastDanmaku.transform.parent = item.transform;
                                    }
                                }
                            }
                        }
                        // On arrival, every UILabel in the item's hierarchy, the item included,
                        // that is still listed as running is counted off the row, moved back under
                        // the normal parent, pooled and hidden. The row's latest entry for this
                        // speed is cleared only if it is still this label.
                        TweenPosition.Begin(item.gameObject, duration, endPos).SetOnFinished(delegate ()
                        {
                            foreach (UILabel lb in item.GetComponentsInChildren<UILabel>(true))
                            {
                                if (DanmakuRunningObj.Contains(lb.gameObject))
                                {
                                    itemView.danmakuCount--;
                                    lb.transform.parent = ObjNormalDanmakuParent.transform;
                                    DanmakuLabelPool.Add(lb);
                                    DanmakuRunningObj.Remove(lb.gameObject);
                                    MonoUtils.SetActive(lb, false);
                                }
                            }
                            if (itemView.lastDanmakuDic[data.speed] == item)
                            {
                                itemView.lastDanmakuDic[data.speed] = null;
                            }
                            MonoUtils.SetActive(item, false);
                        });
                    }

                    // Records this label as the row's newest for its speed; GetDanmakuItemView
                    // reads these entries to judge whether the row has room.
                    if (itemView.lastDanmakuDic.ContainsKey(data.speed))
                    {
                        itemView.lastDanmakuDic[data.speed] = item;
                    }
                    else
                    {
                        itemView.lastDanmakuDic.Add(data.speed, item);
                    }
                }else if(itemView == null)
                {
                    //有些弹幕队列中没有空间
                    if (Time.time - data.createTime > waitTime)
                    {
                        //等待超时
                        DanmakuDataList.RemoveAt(j);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the row a message may use now, or null to keep it waiting in the queue.
    /// </summary>
    public DanmakuItemUI GetDanmakuItemView(DanmakuItemData data)
    {
        if (data.isGM)
        {
            // The GM lane allows at most gmTotalRow live labels, and every latest GM label must
            // already be more than GMHeightPixel above gmStartPos. Since gmStartPos is (0,0), a
            // label at y 30 blocks a new one and a label at y 60 does not.
            if(GMTxtDanmaku.danmakuCount < gmTotalRow)
            {
                bool canAdd = true;
                foreach (UILabel lb in GMTxtDanmaku.lastDanmakuDic.Values)
                {
                    if(lb != null)
                    {
                        if(lb.transform.localPosition.y - GMHeightPixel <= GMTxtDanmaku.gmStartPos.y)
                        {
                            canAdd = false;
                            break;
                        }
                    }
                }
                if (canAdd)
                {
                    return this.GMTxtDanmaku;
                }
                else
                {
                    return null;
                }
            }
            return null;
        }
        else
        {
            // Normal rows are tried in three passes: first the topmost empty row; then the first
            // row whose latest labels per speed have all cleared the start x; then, for a message
            // waiting longer than waitTime, the least occupied row if it holds fewer than
            // maxRowDanmaku.
            for(int i=0;i< this.TxtDanmakuList.Count; i++)
            {
                var item = this.TxtDanmakuList[i];
                if (item.danmakuCount == 0)
                {
                    //一行里没有弹幕
                    return item;
                }
            }

            for (int i = 0; i < this.TxtDanmakuList.Count; i++)
            {
                var item = this.TxtDanmakuList[i];
                bool canAdd = true;
                //不同速度的弹幕可以并行显示，但是同速度的不行
                foreach (UILabel lb in item.lastDanmakuDic.Values)
                {
                    if (lb != null)
                    {
                        // Example: with startPos.x 600, a 5-character label at x 460 reaches 610
                        // and still blocks the row; at x 440 it ends at 590 and the row is free.
                        if (lb.transform.localPosition.x + lb.text.Length * WidthPixel >= item.startPos.x)
                        {
                            //这一条弹幕还没显示玩
                            canAdd = false;
                            break;
                        }
                    }
                }
                if (canAdd)
                {
                    return item;
                }
            }

            if (Time.time - data.createTime > waitTime)
            {
                //等待超时
                int minDanmakuCount = int.MaxValue;
                int minIndex = 0;
                for (int i = 0; i < this.TxtDanmakuList.Count; i++)
                {
                    var item = this.TxtDanmakuList[i];
                    // The strict comparison keeps the lowest index on ties.
                    if (item.danmakuCount < minDanmakuCount)
                    {
                        minIndex = i;
                        minDanmakuCount = item.danmakuCount;
                    }
                }
                if(minDanmakuCount < maxRowDanmaku)
                {
                    return this.TxtDanmakuList[minIndex];
                }
            }

            return null;
        }
    }

    public void InitUI()
    {
        this.DanmakuLabelPool = new List<UILabel>();
        this.DanmakuDataList = new List<DanmakuItemData>();
        this.DanmakuRunningObj = new List<GameObject>();
        // The lists above exist before Update runs; the anchor refresh here is read by the
        // coroutine a frame later.
        this.ObjRect.UpdateAnchors();
        StartCoroutine(InitDanmaku());
    }

    public IEnumerator InitDanmaku()
    {
        // Waiting one frame lets the anchor update settle before width and height are read.
        yield return null;
        screenWidth = this.ObjRect.width;
        totalLengthInRow = (int)(screenWidth / WidthPixel);
        screenHeight = this.ObjRect.height;
        // Rows fill the height below the top StartHeightPixel band in HeightPixel steps, using
        // integer division: height 720 gives 660 / 30 = 22 rows.
        totalRow = (int)((screenHeight) - StartHeightPixel);
        totalRow /= HeightPixel;
        //初始化可以显示弹幕的行
        TxtDanmakuList = new List<DanmakuItemUI>();
        for (int i = 0; i < totalRow; i++)
        {
            DanmakuItemUI itemView = new DanmakuItemUI();
            itemView.rowIndex = i;
            // Row i starts at the right edge (x = width/2) and y = height/2 − 30i − 60, so with
            // height 720 row 0 sits at 300 and row 21 at −330.
            itemView.startPos = new Vector3(screenWidth / 2f, screenHeight / 2f - (i * HeightPixel) - StartHeightPixel);
            itemView.gmStartPos = new Vector3(0, (screenHeight / 2 + GMHeightPixel));
            TxtDanmakuList.Add(itemView);
        }
        //初始化可以显示GM弹幕的行
        gmTotalRow = (int)((screenHeight) - StartHeightPixel);
        // The same band divided by 50 gives the GM capacity, 13 for height 720; the GM lane runs
        // from (0,0) up to height/2 − 60.
        gmTotalRow /= GMHeightPixel;
        GMTxtDanmaku = new DanmakuItemUI();
        GMTxtDanmaku.gmEndPos = new Vector3(0, (screenHeight / 2f - StartHeightPixel));
        GMTxtDanmaku.gmStartPos = new Vector3(0, 0);

    }

    public void AddDanmaku(string content, Color contentColor, bool isGM)
    {
        DanmakuItemData data = new DanmakuItemData();
        data.content = content;
        data.strColor = contentColor;
        data.isGM = isGM;

        // Speed depends on length: over 10 characters gets 6, 6 to 10 gets 9, and up to 5 gets 15;
        // GM messages always get 9. A larger value makes a longer tween, so short messages move
        // slowest.
        if (isGM)
        {
            data.speed = 9;
        }
        else
        {
            if (content.Length > 10)
            {
                data.speed = 6;
            }
            else if (content.Length > 5)
            {
                data.speed = 9;
            }
            else
            {
                data.speed = 15;
            }
        }
        int delay;
        // In either socket mode the delay is 0; otherwise the upper bound comes from system text,
        // falling back to 5 if the text is not an integer.
        if (OCFastCompetitionManager.GetInstance().IsInOCFastCompetition() || OCBattleDanmakuSocketManager.GetInstance().IsInOCDanmakuSocket())
        {
            danmuFreshTime = 0;
        }
        else
        {
            int val = 1;
            if (int.TryParse(Wizard.Data.SystemText.Get("Nt_Offline_139"), out val))
            {
                danmuFreshTime = val;
            }
            else
            {
                danmuFreshTime = 5;
            }
        }
        // Integer Random.Range excludes its maximum, so a bound of 5 gives 0 to 4 seconds and a
        // bound of 0 gives 0.
        delay = UnityEngine.Random.Range(0, danmuFreshTime);
        data.createTime = Time.time + delay;
        // Inserting at the front means Update, which consumes from the back, shows older messages
        // first.
        this.DanmakuDataList.Insert(0, data);

        
    }

    public void ClearDanmaku()
    {
        // Resetting these restarts the frame-rate average that Update relies on.
        count = 0;
        deltaTime = 0;
        // Hides every child of both parents, including labels that are mid-tween.
        int childCount = ObjNormalDanmakuParent.transform.childCount;
        for (var i = 0; i < childCount; i++)
        {
            ObjNormalDanmakuParent.transform.GetChild(i).gameObject.SetActive(false);
        }
        childCount = ObjGMDanmakuParent.transform.childCount;
        for (var i = 0; i < childCount; i++)
        {
            ObjGMDanmakuParent.transform.GetChild(i).gameObject.SetActive(false);
        }
        if (TxtDanmakuList != null)
        {
            int total = TxtDanmakuList.Count;
            for (int i = 0; i < total; i++)
            {
                DanmakuItemUI itemView = TxtDanmakuList[i];
                itemView.lastDanmakuDic.Clear();
                itemView.danmakuCount = 0;
            }
        }

        if (GMTxtDanmaku != null && GMTxtDanmaku.lastDanmakuDic!= null)
        {
            GMTxtDanmaku.lastDanmakuDic.Clear();
            GMTxtDanmaku.danmakuCount = 0;

            // Running labels are moved to the pool only inside this block, that is, once
            // GMTxtDanmaku exists; the running list and the queue are emptied afterwards.
            for(int i = 0,j= DanmakuRunningObj.Count; i < j; i++)
            {
                UILabel item = DanmakuRunningObj[i].GetComponent<UILabel>();
                DanmakuLabelPool.Add(item);
            }
        }
        if (DanmakuRunningObj != null)
        {
            DanmakuRunningObj.Clear();
        }

        if (DanmakuDataList != null)
        {
            DanmakuDataList.Clear();
        }

    }

}
