/*
 * Plain data holders for scrolling comments: DanmakuItemData holds one message's text, color,
 * speed, creation time and GM flag; DanmakuItemUI holds per-row positions and labels.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class DanmakuItemData
{
    public string content;
    public Color strColor;
    public bool isGM;
    public int speed;
    public float createTime;
}

public class DanmakuItemUI
{
    public int rowIndex;
    public UnityEngine.Vector3 startPos;
    public UnityEngine.Vector3 gmStartPos;
    public UnityEngine.Vector3 gmEndPos;
    public int danmakuCount = 0;
    public Dictionary<int, UILabel> lastDanmakuDic = new Dictionary<int, UILabel>();
}
