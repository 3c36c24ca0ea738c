/*
 * Fills the spell info title label with a system text entry on Start.
 */
using UnityEngine;
using Wizard;

/// <summary>
/// 呪文演出時の情報表示クラス
/// </summary>
public class ActSpellInfo: MonoBehaviour {

    [SerializeField] UILabel TitleLabel;  // 呪文情報が入力されるタイトル

    void Start (){
        TitleLabel.text = Wizard.Data.SystemText.Get("Battle_0118");  // 呪文経由が入力されるタイトル文字列取得
    }
}
