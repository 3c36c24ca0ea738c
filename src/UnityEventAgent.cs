/*
 * Forwards Unity lifecycle events to a battle manager: each frame's delta time goes to its Update,
 * and application pause or focus changes become Pause or Resume calls. HasFocus tracks the latest
 * pause or focus state. SetBattleMgr must run before the first frame, since Update calls the
 * manager without a null check.
 */
using UnityEngine;
using Wizard.Battle;
using Wizard.Battle.Phase;

public class UnityEventAgent : MonoBehaviour
{
    private BattleManagerBase m_battleMgr;//unity周りのイベントを転送するターゲット
    public bool HasFocus { get; private set; }
    private System.Action ResetTouchable;
    public UnityEventAgent()
    {
        // Starts true so the app counts as focused before any pause or focus event arrives.
        HasFocus = true;
    }
    public void SetBattleMgr(BattleManagerBase battleMgr)
    {
        m_battleMgr = battleMgr;
    }
    void Update()
    {
        m_battleMgr.Update(Time.deltaTime);
    }
	private void OnDisable()
    {
        Wizard.LocalLog.AccumulateLastTraceLog("【UnityEventAgent】Object is Disabled");
    }
    private void OnEnable()
    {
        Wizard.LocalLog.AccumulateLastTraceLog("【UnityEventAgent】Object is Enabled");
    }

	void OnApplicationPause (bool pause )
	{
        if (IsSkipPause())
        {
            return;
        }

        if (m_battleMgr != null)
        {
            Wizard.LocalLog.AccumulateLastTraceLog("【UnityEventAgent】OnApplicationPause is called!! isPause：" + pause + "【Phase】：" + m_battleMgr.GetCurrentPhase());
        }
        // Pause true means focus is lost, so HasFocus is set to the inverse.
        HasFocus = !pause;

        if(pause)
        {
            m_battleMgr.Pause();
        }
        else
        {
            m_battleMgr.Resume();
        }
	}
    private void OnApplicationFocus(bool focus)
    {
        if (IsSkipPause())
        {
            return;
        }

        if (m_battleMgr != null)
        {
            Wizard.LocalLog.AccumulateLastTraceLog("【UnityEventAgent】OnApplicationFocus is called!! isFocus：" + focus + "【Phase】：" + m_battleMgr.GetCurrentPhase());
        }
        HasFocus = focus;

        if (focus)
        {
            // Attention : バトル画面に戻ったとき中央ボタンが押せないことがあるので
            //             一度ポーズしてからレジュームする
            //             現状は放置～キーロック画面～アンロック（これでHomeを押す時間がかせげる）してから
            //             バトルへ復帰すると発生することあり
            m_battleMgr.Pause();
            m_battleMgr.Resume();
        }
        else
        {
            // Losing focus only pauses; the matching resume comes when focus returns through the
            // branch above.
            m_battleMgr.Pause();
        }
    }
    private bool IsSkipPause()
    {
        if (m_battleMgr != null)
        {
            // During loading or opening phases, pause and focus events are ignored entirely, so
            // HasFocus is not updated either.
            if ((m_battleMgr.GetCurrentPhase()) is LoadingPhase || m_battleMgr.GetCurrentPhase() is OpeningPhase)
            {
                return true;
            }
        }
        return false;
    } 
}
