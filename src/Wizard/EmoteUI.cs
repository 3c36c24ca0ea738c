/*
 * Re-enables the emote buttons after a cooldown. Other code sets isEmoteBtnEnabled to false and
 * puts a delay in EmoteDelayTime. Update then counts that delay down by frame time and, once it
 * reaches zero or below, turns the buttons back on and clears the lock.
 */
using Wizard;
using Wizard.UI;
using UnityEngine;

namespace Wizard
{
  public class EmoteUI : MonoBehaviour
  {
      //-------------------------------
      // エモート受信ボタン一式
      //-------------------------------
    [SerializeField]
    public NguiObjs[] EmoteBtnList;

      //-------------------------------
      // プレイヤー用/敵(AI）用テキスト
      //-------------------------------
    [SerializeField]
    public NguiObjs EmoteTextP;
    [SerializeField]
    public NguiObjs EmoteTextE;
    [SerializeField]
    public NguiObjs ThinkTextE;

    //--------------
    // 文字表示delay
    //--------------
    public float EmoteDelayTime = 0.0f;

    //------------------------------------------------
    // 受信ボタンON/OFF
    //------------------------------------------------
    public bool isEmoteBtnEnabled = true;

      void Update()
      {
           // While the buttons are enabled, nothing is counted.
           if(isEmoteBtnEnabled)
              return;

          emoteCheck();
      }

//---------------------------------------------------
// エモート受信できるかどうかのチェック
//---------------------------------------------------

private void emoteCheck()
{
  bool isOn = true;

  // Example: a delay of 0.05 at 0.02 s per frame takes three frames to reach -0.01. The button is
  // re-enabled on the fourth frame, because the frame that crosses zero still skips.
  if(EmoteDelayTime > 0f)
  {
    EmoteDelayTime -= Time.deltaTime;
    isOn = false;
  }
  if(isOn)
  {
    onEmotes();
  }
}


//--------------------
// 受信ボタンをONにする
//--------------------
private void onEmotes()
{
  isEmoteBtnEnabled = true;
  for(int i = 0; i < EmoteBtnList.Length; i++)
  {
    // Only the first button of each entry is re-enabled, and its sprite is reset to opaque white.
    EmoteBtnList[i].buttons[0].enabled = true;
    EmoteBtnList[i].buttons[0].GetComponent<UISprite>().color = new Color(1f,1f,1f,1f);
  }
}


}
}
