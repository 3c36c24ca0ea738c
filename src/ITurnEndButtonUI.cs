using UnityEngine;

/// <summary>The turn end button: shown on the side's turn, with its countdown and pulse.</summary>
public interface ITurnEndButtonUI
{
    GameObject GameObject { get; }
    bool _isButtonForcedOff { get; set; }
    bool _isChangeViewLock { get; set; }
    bool GetEnableLabel { get; }
    Vector3 GetBtnPosition();
    void ChangeButtonView(bool isMyTurn);
    void HideBtn();
    GameObject GetTurnEndButton();
    void DisableButton();
    void SettingTimer(float second, bool isRed);
    void HideAnimation();
    void Recovery();
    void ShowBtn(bool canPlayerEndTurnImmediately = false, string log = "");
    void EnableButton();
    void StartTurnEndCountdown();
    void EnableEndTurnPulsateEffect();
    void DisableEndTurnPulsateEffect();
}
