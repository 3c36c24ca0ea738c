/*
 * Row showing a time and a count, with a grid that left and right buttons slide one cellWidth per
 * click using 0.2 s tweens. init must run before any click: it captures the start position and an
 * end position cellWidth × (number − 2) to the left. Clicks clamp to these two bounds and hide the
 * button whose limit was reached.
 */
using UnityEngine;
using Wizard;
public class OCFastCompetitionDateItem : MonoBehaviour 
{
    public UILabel _time;
    public UILabel _number;
    public GameObject leftButton;
    public GameObject rightButton;
    public UIGrid gridScroll;
    private Vector3 startPos;
    private Vector3 endPos;
    public void init(string time, int number)
    {
        _time.text = time;
        _number.text = SystemText.Get("Nt_Offline_306", new string[] { number.ToString() });
        UIEventListener.Get(leftButton).onClick = OnClickLeft;
        UIEventListener.Get(rightButton).onClick = OnClickRight;
        startPos = gridScroll.transform.localPosition;
        // Example: number 5 and cellWidth 100 put endPos 300 units left of the start.
        endPos = gridScroll.transform.localPosition + Vector3.left * gridScroll.cellWidth * (number - 2);
        leftButton.SetActive(false);
    }
	public void OnClickLeft(GameObject go)
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SLIDE_BTN);
        // The step is measured from the current position, which can be mid-tween; once it reaches
        // startPos, the tween is restarted so it lands exactly there.
        Vector3 pos = gridScroll.transform.localPosition + Vector3.right * gridScroll.cellWidth;
        TweenPosition.Begin(gridScroll.gameObject, 0.2f, pos);
        if(!rightButton.activeSelf)
        {
            rightButton.SetActive(true);
        }
        if(pos.x >= startPos.x)
        {
            leftButton.SetActive(false);
            TweenPosition.Begin(gridScroll.gameObject, 0.2f, startPos);
        }
    }
    public void OnClickRight(GameObject go)
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SLIDE_BTN);
        Vector3 pos = gridScroll.transform.localPosition + Vector3.left * gridScroll.cellWidth;
        TweenPosition.Begin(gridScroll.gameObject, 0.2f, pos);
        if (!leftButton.activeSelf)
        {
            leftButton.SetActive(true);
        }
        if (pos.x <= endPos.x)
        {
            rightButton.SetActive(false);
            TweenPosition.Begin(gridScroll.gameObject, 0.2f, endPos);
        }
    }
}
