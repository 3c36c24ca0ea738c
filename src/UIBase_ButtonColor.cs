/*
 * Unity component holding references to a button's sprite and UIButton along with a chosen colour
 * category and a texture name.
 */
using UnityEngine;

public class UIBase_ButtonColor : MonoBehaviour {

    public UISprite SpriteObj;
    public UIButton ButtonObj;
    public BUTTON_COLER colorType;


    /// <summary>
    /// Each member has a fixed number from 0 to 5, so a stored choice keeps its meaning if members
    /// are reordered.
    /// </summary>
    public enum BUTTON_COLER
    {
        OK =0,      //  緑ボタン：決定
        CANCEL =1 , //  赤ボタン：キャンセル
        MENU =2,    //  白ボタン：主にメニュー
        RETURN = 3,//  ライトグリーン：戻る
        LOSS = 4,   //  紫ボタン：敗北
        KAKUNIN = 5 //  オレンジボタン：確認
    };


    private void strat()
    {
        //MonoBehaviourの世界なので、自分を消す場合はこのように
        Destroy(this);
    }

    public string TextuerName = "";
}
