/*
 * Holds a numeric ID input for a dialog. InitializeDialog greys the dialog's first button and, on
 * each input change, ungreys it only while UIUtil.IsValidViewerId accepts the text. InputValue
 * uses int.Parse, which throws on empty or non-numeric text.
 */
using UnityEngine;
using System;

namespace Wizard
{
    public class GuildInputViewerIdDialog : MonoBehaviour
    {
        [SerializeField]
        private UIInput _inputId;

        public int InputValue
        {
            get { return int.Parse(_inputId.value); }
        }

        /// <summary>
        /// Clears the text and replaces any earlier change listeners with the given callback.
        /// </summary>
        public void InitInput(System.Action onChangeInputLength)
        {
            _inputId.value = string.Empty;
            _inputId.onChange.Clear();
            _inputId.onChange.Add(new EventDelegate(() =>
            {
                onChangeInputLength.Invoke();
            }));
        }

        public void InitializeDialog(DialogBase dialog)
        {
            UIManager.SetObjectToGrey(dialog.button1.gameObject, true);
            InitInput(() =>
            {
                if (UIUtil.IsValidViewerId(_inputId.value))
                {
                    UIManager.SetObjectToGrey(dialog.button1.gameObject, false);
                }
                else
                {
                    UIManager.SetObjectToGrey(dialog.button1.gameObject, true);
                }
            });
        }
    }
}
