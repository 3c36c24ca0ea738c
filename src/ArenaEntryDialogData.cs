/*
 * Holds inspector references for the entry cost dialog. ArenaEntryDialogBase fetches it with
 * GetComponent on the same object in Start, fills every label from it and adds click handlers to
 * its three buttons.
 */
using UnityEngine;

public class ArenaEntryDialogData : MonoBehaviour
{
    public GameObject   BuyDialogObject;         // 確認ダイアログのprefab

    public UILabel      _mainText;

    /// <summary>
    /// Receives its spriteName from the subclass's _ticketSpriteName; the crystal labels follow the
    /// same title, count and unit layout as the ticket and rupy ones.
    /// </summary>
    public UISprite     _ticketSprite;

    public UIButton     _ticketButton;

    public UIButton     _rupyButton;

    public UIButton     _crystalButton;

    public UILabel      _ticketHaveTitle;

    public UILabel      _ticketHaveNum;

    public UILabel      _ticketHaveUnit;

    public UILabel      _ticketButtonTitle;

    public UILabel      _ticketButtonSubTitle;

    public UILabel      _ticketButtonUseNum;

    public UILabel      _rupyHaveTitle;

    public UILabel      _rupyHaveNum;

    public UILabel      _rupyHaveUnit;

    public UILabel      _rupyButtonTitle;

    public UILabel      _rupyButtonSubTitle;

    public UILabel      _rupyButtonUseNum;

    public UILabel      _crystalHaveTitle;

    public UILabel      _crystalHaveNum;

    public UILabel      _crystalHaveUnit;

    public UILabel      _crystalButtonTitle;

    public UILabel      _crystalButtonSubTitle;

    public UILabel      _crystalButtonUseNum;
}
