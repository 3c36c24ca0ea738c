/*
 * Keeps one persistent scene object that buffers danmaku text and passes it to an NtDanmakuObject
 * on the same GameObject. GetInstance finds or creates that object, attaches or reuses the
 * NtDanmakuObject, and keeps it across scene loads. The other methods use danmakuObject without a
 * null check, so they rely on GetInstance having run first. AddDanmaku stores text and shows the
 * view, Update hands over one stored string per frame, and DestroyDanmakuView only hides the view.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class NtDanmakuManager : MonoBehaviour
{
    static NtDanmakuManager instance;

    NtDanmakuObject danmakuObject;

    /// <summary>
    /// Pending strings. Update takes them from the end, so the list acts as a stack, not a queue.
    /// </summary>
    List<string> danmakuList = new List<string>();

    public static NtDanmakuManager GetInstance()
    {
        if (instance == null)
        {
            instance = FindObjectOfType(typeof(NtDanmakuManager)) as NtDanmakuManager;
            if(instance == null)
            {
                instance = new GameObject().AddComponent<NtDanmakuManager>();
            }                
            instance.name = "NtDanmakuManager";

            // The component is added and initialised here when missing; a found instance that
            // already has it reuses that component.
            if (instance.gameObject.GetComponent<NtDanmakuObject>() == null)
            {
                NtDanmakuObject danmaku = instance.gameObject.AddComponent<NtDanmakuObject>();
                danmaku.Init();
                instance.danmakuObject = danmaku;
                // Margins are set from the UI root only when a UIManager exists; otherwise no
                // margins are set here.
                if (UIManager.GetInstance() != null)
                {
                    instance.SetMargins(UIManager.GetInstance().UIManagerRoot);
                }
            }
            else
            {
                instance.danmakuObject = instance.gameObject.GetComponent<NtDanmakuObject>();
            }
            // Keeps the manager and its component alive across scene changes, so the cached
            // instance stays valid.
            DontDestroyOnLoad(instance.gameObject);
        }

        return instance;
    }

    public void AddDanmaku(string content)
    {
        danmakuList.Add(content);
        // Visibility is turned on with every add, so a view hidden by DestroyDanmakuView reappears
        // with the next message.
        danmakuObject.SetVisibility(true);
    }

    void Update()
    {
        int count = danmakuList.Count;
        // At most one string is passed per frame, newest first. After AddDanmaku("a") and
        // AddDanmaku("b") in one frame, the next frame passes "b" and the frame after that passes
        // "a".
        if(count > 0)
        {
            danmakuObject.AddDanmaku(danmakuList[count - 1]);
            danmakuList.RemoveAt(count - 1);
        }
    }

    /// <summary>
    /// Whatever the UIRoot, this overload ends by passing zero for all four margins.
    /// </summary>
    public void SetMargins(UIRoot trgUIRoot)
    {
        float activeHeight = trgUIRoot.activeHeight;

        Func<float, float, float, float, int> calcMargin = delegate (float deviceSize, float activeScreenSize, float screenSize, float pos)
        {
            float temp = deviceSize;
            screenSize += pos * 2;
            screenSize /= activeScreenSize;
            screenSize = 1 - screenSize;
            return (int)(screenSize * temp * 0.5f);
        };

        var t = Cute.Toolbox.QualityManager.deviceResolution;

        SetMargins(0, 0, 0, 0);
    }

    public void SetMargins(int leftMargin, int topMargin, int rightMargin, int bottomMargin)
    {
        danmakuObject.SetMargins(leftMargin, topMargin, rightMargin, bottomMargin);
    }
    /// <summary>
    /// Only hides the view. The manager, its component and any stored strings remain, and Update
    /// keeps handing over stored text.
    /// </summary>
    public void DestroyDanmakuView()
    {
        danmakuObject.SetVisibility(false);
    }
}
