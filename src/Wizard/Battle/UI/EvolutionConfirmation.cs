/*
 * Shows the evolve-confirmation dialog and keeps an empty GameObject attached under its first
 * button while the dialog is open. Show blocks card touches with a CanNotTouchCardVfx, builds the
 * dialog, reparents ConfirmationButton under button1, and hooks the player's turn end so that Hide
 * closes the dialog. The dialog's OnClose ends the touch block and moves the object back to its
 * previous parent. Show reads IsPossibleToClose once, so it must be set before Show is called.
 */
using UnityEngine;
using Wizard.Battle.View;
using View = Wizard.Battle.View;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.UI
{
    /// <summary>
    /// 進化ボタン押下時の確認画面
    /// </summary>
    public class EvolutionConfirmation
    {
        private DialogBase _dialog;

        /// 確認画面を閉じられるか
        public bool IsPossibleToClose { get; set; }

        /// 進化のトリガとなるボタン
        public GameObject ConfirmationButton { get; private set; }

        public EvolutionConfirmation(Transform parent)
        {
            IsPossibleToClose = true;
            // Starts inactive and at unit scale under the given parent. Its position is set only
            // when Show reparents it.
            ConfirmationButton = new GameObject();
            ConfirmationButton.SetActive(false);
            ConfirmationButton.transform.parent = parent;
            ConfirmationButton.transform.localScale = Vector3.one;
        }

        public DialogBase Show(BattlePlayer battlePlayer)
        {
            battlePlayer.OnTurnEnd -= (argSkillProcessor) =>
             {
                 return Hide();
             };

           // At turn end, Hide closes any open dialog.
           battlePlayer.OnTurnEnd += (argSkillProcessor) =>
            {
                return Hide();
            };

            var canNotTouchVfx = new CanNotTouchCardVfx(true);
            // Registered immediately, so cards cannot be touched while the dialog is open. OnClose
            // ends it.
            BattleManagerBase.GetIns().VfxMgr.RegisterImmediateVfx(canNotTouchVfx);

            SystemText text = Data.SystemText;
            this._dialog = UIManager.GetInstance().CreateDialogClose(false);
            this._dialog.SetButtonLayout(DialogBase.ButtonLayout.BattleEvolveConfirm);
            this._dialog.SetTitleLabel(text.Get("Battle_0117"));
            this._dialog.SetText(text.Get("Battle_0119"), false);
            this._dialog.SetButtonText(text.Get("Dia_Battle_002_Button"));
            this._dialog.SetFadeButtonEnabled(IsPossibleToClose);
            // When closing is not allowed, the dialog moves to the Loading layer with panel depth
            // 1000, and its second button is greyed out.
            if (!IsPossibleToClose)
            {
                int layer = LayerMask.NameToLayer("Loading");
                this._dialog.gameObject.SetLayer(layer, true);
                this._dialog.SetPanelDepth(1000);
                this._dialog.SetBackViewLayer(layer);
                this._dialog.Button2Grey = true;
            }

            // Captured before the reparent below; captured after it, the restore in OnClose would
            // keep the object under button1.
            Transform oldParent = ConfirmationButton.transform.parent;
            this._dialog.OnClose = () =>
            {
                canNotTouchVfx.End(false);

                ConfirmationButton.transform.parent = oldParent;
                _dialog = null;
            };

            ConfirmationButton.transform.parent = _dialog.button1.transform;
            ConfirmationButton.transform.localPosition = Vector3.zero;
            ConfirmationButton.transform.localScale = Vector3.one;

            return _dialog;
        }

        private VfxBase Hide()
        {
            if (this._dialog != null)
            {
                this._dialog.Close();
                _dialog = null;
            }
            // Returns the empty effect because OnTurnEnd handlers must return a VfxBase.
            return NullVfx.GetInstance();
        }

    }
}
