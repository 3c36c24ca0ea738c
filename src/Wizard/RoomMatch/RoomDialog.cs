using System.Collections.Generic;
using UnityEngine;

namespace Wizard.RoomMatch
{
    /// <summary>
    /// The dialogs of a room. While a room API is answered (PermissionDialogCreate false) the
    /// dialogs pushed wait hidden; DispDialog shows them in the order they came. Dialogs set to
    /// close by themselves go when the room's dialogs are closed (CloseDialog), as on leaving.
    /// </summary>
    public class RoomDialog
    {
        private readonly List<DialogBase> _dialogStack = new List<DialogBase>();

        private readonly List<DialogBase> _autoCloseDialogs = new List<DialogBase>();

        /// <summary>Whether a dialog may show now; set false while an API is answered.</summary>
        public bool PermissionDialogCreate { get; set; }

        public RoomDialog()
        {
            PermissionDialogCreate = true;
        }

        /// <summary>The dialogs waiting to show.</summary>
        public int StackCount
        {
            get
            {
                _dialogStack.RemoveAll(d => d == null);
                return _dialogStack.Count;
            }
        }

        /// <summary>A dialog of the room with a title and a text (and an object in it, when given).</summary>
        public DialogBase CreateDialog(string title, string msg, GameObject setObject = null)
        {
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetTitleLabel(title);
            dialog.SetText(msg);
            if (setObject != null)
            {
                dialog.SetObj(setObject);
            }
            PushDialogStack(dialog);
            return dialog;
        }

        /// <summary>The dialog waits hidden until DispDialog while dialogs are not permitted.</summary>
        public void PushDialogStack(DialogBase dialog)
        {
            if (dialog == null)
            {
                return;
            }
            if (!_dialogStack.Contains(dialog))
            {
                _dialogStack.Add(dialog);
            }
            if (!PermissionDialogCreate)
            {
                dialog.gameObject.SetActive(false);
            }
            SetAutoCloseDialog(dialog);
        }

        /// <summary>The dialog goes with the room's dialogs (CloseDialog).</summary>
        public void SetAutoCloseDialog(DialogBase dialog)
        {
            if (dialog != null && !_autoCloseDialogs.Contains(dialog))
            {
                _autoCloseDialogs.Add(dialog);
            }
        }

        /// <summary>The waiting dialogs show, the oldest first, when dialogs are permitted.</summary>
        public void DispDialog()
        {
            if (!PermissionDialogCreate)
            {
                return;
            }
            foreach (DialogBase dialog in _dialogStack)
            {
                if (dialog != null && !dialog.gameObject.activeSelf)
                {
                    dialog.gameObject.SetActive(true);
                }
            }
            _dialogStack.Clear();
        }

        /// <summary>Every dialog of the room still open is closed.</summary>
        public void CloseDialog()
        {
            List<DialogBase> dialogs = new List<DialogBase>(_autoCloseDialogs);
            _autoCloseDialogs.Clear();
            _dialogStack.Clear();
            foreach (DialogBase dialog in dialogs)
            {
                if (dialog != null)
                {
                    dialog.Close();
                }
            }
        }
    }
}
