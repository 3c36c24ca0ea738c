/*
 * Runs the ending screen: it fills nine story labels and the skip button from system text, scrolls
 * the end roll with a position tween, and then switches to the area select scene. The tween's
 * finish event and the skip button both lead to the same coroutine. A shared finished flag lets
 * only the first of them through, so the scene change starts once.
 */
using UnityEngine;
using System.Collections;

namespace Wizard
{
    /////////////////////////////////////////////////////////////
    // Ending
    public class Ending : UIBase
    {
		[SerializeField] UILabel[] m_PrologueLabel;
		[SerializeField] TweenPosition EndRollTweenPos = null;
		[SerializeField] NguiObjs m_BtnSkip;
		
		/// <summary>
		/// Guards the handover: the first of the tween finish or the skip click sets it, and every
		/// later call returns at once.
		/// </summary>
		bool isFinished = false;

        //==========================================================
        // method
        //==========================================================
        //////////////////////////////////////////////////////
        public override void onFirstStart()
        {
			this.isFinished = false;

			var sysText = Data.SystemText;

			//──────────────────────────────
			this.m_PrologueLabel[0].text = sysText.Get("Story_Ending_0001");
			this.m_PrologueLabel[1].text = sysText.Get("Story_Ending_0002");
			this.m_PrologueLabel[2].text = sysText.Get("Story_Ending_0003");
			this.m_PrologueLabel[3].text = sysText.Get("Story_Ending_0004");
			this.m_PrologueLabel[4].text = sysText.Get("Story_Ending_0005");
			this.m_PrologueLabel[5].text = sysText.Get("Story_Ending_0006");
			this.m_PrologueLabel[6].text = sysText.Get("Story_Ending_0007");
			this.m_PrologueLabel[7].text = sysText.Get("Story_Ending_0008");
			this.m_PrologueLabel[8].text = sysText.Get("Story_Ending_0009");

			//──────────────────────────────
			this.m_BtnSkip.labels[0].text = "Skip";

			//──────────────────────────────
			this.EndRollTweenPos.PlayForward();
			// EventDelegate.Set replaces any handler already in the list, so repeated setup leaves
			// one callback on the tween and one on the button.
			EventDelegate.Set(this.EndRollTweenPos.onFinished, this.OnFinishEnding);

			// ボタンにイベントの設定
			EventDelegate.Set(this.m_BtnSkip.buttons[0].onClick, this.OnSkipEnding);

			UIManager.GetInstance().OnReadyViewScene(true, null, null);
        }

		//──────────────────────────────
		private void OnFinishEnding()
		{
			if(this.isFinished == true) return;
			this.isFinished = true;
			
			// When the roll ends on its own, the coroutine waits its default of 5 seconds before
			// leaving; skipping passes 0 and leaves on the next yield.
			this.StartCoroutine(this.WaitToEnding());
		}

		//──────────────────────────────
		private void OnSkipEnding()
		{
			if(this.isFinished == true) return;
			this.isFinished = true;
			
			this.StartCoroutine(this.WaitToEnding(0));
		}

		//──────────────────────────────
		IEnumerator WaitToEnding(float waittime = 5.0f)
		{
			// 指定秒数待機
			yield return new WaitForSeconds(waittime);
			// エリアセレクト画面へ
			UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
			param.IsDestroy_CurrentView = true;
            // IsDestroy_CurrentView is set so the manager destroys this ending view as part of the
            // switch.
            UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.AreaSelect, param);
		}
    }
}
