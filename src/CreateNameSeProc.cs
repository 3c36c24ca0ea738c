/*
 * Exposes two one-line methods that play the drag-card and card-move-out sound effects.
 */
using UnityEngine;

public class CreateNameSeProc : MonoBehaviour
{
    public void PlayDragCardSe() => GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_DRAG_CARD);
    public void PlayCardMoveOutSe() => GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_DECK_CARD_MOVE_OUT);
}
