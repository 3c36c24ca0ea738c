using UnityEngine;

/// <summary>
/// NUllPattern用のクラス
/// </summary>
public class NullTurnEndButtonUi : ITurnEndButtonUI
{
    /// <summary>
    /// ボタン座標を返す
    /// </summary>
    /// <returns></returns>
    public Vector3 GetBtnPosition()
    {
        // Callers that place effects at the button get the world origin.
        return Vector3.zero;
    }

    /// <summary>
    /// ターンエンドボタンの見た目を変える
    /// </summary>
    /// <param name="isMyTurn"></param>
    public void ChangeButtonView(bool isMyTurn)
    {
    }

    /// <summary>
    /// 取得したゲームオブジェクトを返す
    /// </summary>
    public GameObject GameObject
    {
        get
        {
            // There is no button object, so callers must check for null before use.
            return null;
        }
    }

    /// <summary>
    /// ボタンを非表示にする
    /// </summary>
    public void HideBtn()
    {
    }

    /// <summary>
    /// TurnEndボタンの参照を返す
    /// </summary>
    /// <returns>TurnEndボタンの参照</returns>
    public GameObject GetTurnEndButton()
    {
        return null;
    }

    /// <summary>
    /// ボタンを強制的に消す人
    /// </summary>
    public bool _isButtonForcedOff
    {
        get
        {
            // Writes are dropped, so this always reads false.
            return false;
        }
        set
        {
        }
    }

    /// <summary>
    /// ボタンを使用不能にする
    /// </summary>
    public void DisableButton()
    {
    }

    /// <summary>
    /// タイマー
    /// </summary>
    /// <param name="second">秒</param>
    /// <param name="isRed"></param>
    public void SettingTimer(float second, bool isRed)
    {
    }

    /// <summary>
    /// ターンボタンのビューを変えないようにする
    /// </summary>
    public bool _isChangeViewLock
    {
        get
        {
            // Writes are dropped, so the view is never reported as locked.
            return false;
        }
        set
        {
        }
    }

    /// <summary>
    /// アニメーションを止める
    /// </summary>
    public void HideAnimation()
    {
    }

    /// <summary>
    /// 足りないAnimatorを復活させる
    /// </summary>
    public void Recovery()
    {
    }

    /// <summary>
    /// Does nothing, so the button never appears, whatever arguments are passed.
    /// </summary>
    public void ShowBtn(bool canPlayerEndTurnImmediately = false, string log = "")
    {
    }

    /// <summary>
    /// ボタンを使用可能化
    /// </summary>
    public void EnableButton()
    {
    }

    /// <summary>
    /// No countdown starts, so nothing here ever ends a turn.
    /// </summary>
    public void StartTurnEndCountdown()
    {
    }

    public void EnableEndTurnPulsateEffect()
    {
    }

    public void DisableEndTurnPulsateEffect()
    {
    }

    /// <summary>
    /// ラベルを表示するか
    /// </summary>
    public bool GetEnableLabel
    {
        get
        {
            // Always false, so no label is shown.
            return false;
        }
    }
}
