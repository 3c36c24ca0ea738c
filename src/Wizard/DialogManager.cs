/*
 * Keeps a list of dialog instances in creation order, so the last entry counts as the newest
 * dialog. The two Create methods instantiate the shared dialog prefab from UIManager and append
 * it. The query and close methods then read or trim that list, treating dialogs Unity has
 * destroyed as null and skipping or pruning them. The clearing methods replace the list with a new
 * one rather than emptying it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{
    public class DialogManager
    {
        /// <summary>
        /// Ordered oldest to newest, and may still hold destroyed dialogs until a getter or close
        /// method prunes or replaces it.
        /// </summary>
        private List<DialogBase> dialogObjList;

        public DialogBase NowOpenDialog
        {
            get
            {
                // Removal edits the list in place, so i and count step back to recheck the item
                // that slid into slot i; for [A, null, B] the list becomes [A, B] and B is
                // returned.
                var count = this.dialogObjList.Count;
                for (var i = 0; i < count; i++)
                {
                    if (this.dialogObjList[i] == null)
                    {
                        this.dialogObjList.RemoveAt(i);
                        i--;
                        count--;
                    }
                }

                if (count <= 0)
                    return null;

                return this.dialogObjList[count - 1];
            }
        }

        public bool IsNowOpenActiveDialog()
        {
            var count = this.dialogObjList.Count;
            for (var i = 0; i < count; i++)
            {
                if (this.dialogObjList[i] == null)
                    continue;

                // A dialog wrapping a card detail is judged by the detail's object, because
                // CreateDialogBaseOpenCardDetail leaves the wrapper itself inactive.
                if (this.dialogObjList[i].cardDetailDialog == null)
                {
                    if (this.dialogObjList[i].gameObject.activeInHierarchy)
                        return true;
                    continue;
                }
                if (this.dialogObjList[i].cardDetailDialog.gameObject.activeInHierarchy)
                    return true;
            }

            return false;
        }

        public DialogManager()
        {
            this.dialogObjList = new List<DialogBase>();
        }

        public DialogBase CreateDialogBaseOpenCardDetail(CardDetailUI detailUI)
        {
            var dialogBase = UnityEngine.Object.Instantiate<DialogBase>(UIManager.GetInstance().DialogPrefab);
            dialogBase.cardDetailDialog = detailUI;
            dialogBase.InactiveBackView();
            dialogBase.gameObject.SetActive(false);
            this.dialogObjList.Add(dialogBase);
            return dialogBase;
        }

        public DialogBase CreateDialogClose(bool isSystem = false)
        {
            var dialogBase = UnityEngine.Object.Instantiate<DialogBase>(UIManager.GetInstance().DialogPrefab);
            // Assigning parent keeps the world transform, so local position and scale are reset
            // afterwards to place the dialog at the layer's origin at unit size.
            if (isSystem)
                dialogBase.transform.parent = UIManager.GetInstance().SystemLayerObject.transform;
            else
                dialogBase.transform.parent = UIManager.GetInstance().FrontLayerObject.transform;

            dialogBase.transform.localPosition = new Vector3(0f, 0f, 0f);
            this.dialogObjList.Add(dialogBase);
            dialogBase.transform.localScale = new Vector3(1f, 1f, 1f);
            // Starts with no buttons; callers such as DrumrollDialog.Create choose a layout
            // afterwards.
            dialogBase.SetButtonLayout(DialogBase.ButtonLayout.NONE);
            return dialogBase;
        }

        public void dialogAllClear()
        {
            foreach (var dialogObj in this.dialogObjList)
            {
                if (dialogObj != null)
                    UnityEngine.Object.Destroy(dialogObj.gameObject);
            }

            // Destroy only takes effect at the end of the frame, so a new list drops the
            // references at once; a list handed out earlier by GetCacheDialogList still holds the
            // old entries.
            this.dialogObjList = new List<DialogBase>();
        }

        public void ActiveChangeDialogAll(bool active)
        {
            foreach (var dialogObj in this.dialogObjList)
            {
                if (dialogObj != null)
                    dialogObj.SetActive(active);
            }
        }

        public void CloseNotLatestDialogAll()
        {
            DialogBase dialogBase = null;
            // Walking from the end, the first live dialog found is the newest and is kept, and
            // every other live one is destroyed; for [A, B, null] B is kept and A destroyed.
            for (var index = this.dialogObjList.Count - 1; index >= 0; --index)
            {
                var dialogObj = this.dialogObjList[index];
                if (!(dialogObj == null))
                {
                    if (dialogBase == null)
                        dialogBase = dialogObj;
                    else
                        UnityEngine.Object.Destroy(dialogObj.gameObject);
                }
            }

            this.dialogObjList = new List<DialogBase>();
            if (dialogBase != null)
                this.dialogObjList.Add(dialogBase);
        }

        public bool CloseLatestDialog()
        {
            if (this.dialogObjList.Count > 0)
            {
                var dialogObj = this.dialogObjList[this.dialogObjList.Count - 1];
                // The implicit bool check skips a destroyed dialog, which then stays in the list
                // while the method still returns true.
                if (dialogObj)
                {
                    dialogObj.CloseWithoutSelect();
                    this.dialogObjList.Remove(dialogObj);
                }

                return true;
            }

            return false;
        }

        public bool isOpenDialog()
        {
            foreach (var dialogObj in this.dialogObjList)
            {
                if (dialogObj != null && dialogObj.IsOpen())
                    return true;
            }

            return false;
        }

        public List<DialogBase> GetCacheDialogList()
        {
            // Returns the live list rather than a copy, so changes made by callers change the
            // manager's state.
            return dialogObjList;
        }
    }
}
