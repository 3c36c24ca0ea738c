using System;
using System.Collections.Generic;
using UnityEngine;

namespace Wizard.ErrorDialog
{
    /// <summary>
    /// The dialog of an error, by its code or name. The error table (a text asset headed by
    /// Data.MAGIC_NUMBER and Data.VERSION, then one error a line: id, title, body, contact, main
    /// button, sub button, panel depth) says what each shows; an error not in it shows the texts
    /// of its own id ("ErrorHeader_0201", "Error_0201") with an OK button.
    /// </summary>
    public static class Dialog
    {
        /// <summary>Where the error table is, under Resources.</summary>
        public const string DATA_PATH = "ErrorDialog/ErrorDialogData";

        private static readonly Dictionary<string, Data> _dataTable = new Dictionary<string, Data>();

        /// <summary>Loads the error table (again).</summary>
        public static void Initialize()
        {
            _dataTable.Clear();
            TextAsset asset = Resources.Load<TextAsset>(DATA_PATH);
            if (asset == null)
            {
                return;
            }
            string[] lines = asset.text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            if (lines.Length == 0 || !lines[0].StartsWith(Data.MAGIC_NUMBER) || !lines[0].Contains(Data.VERSION))
            {
                return;
            }
            for (int i = 1; i < lines.Length; i++)
            {
                string[] columns = lines[i].Split(',');
                if (columns.Length < 7)
                {
                    continue;
                }
                Data data = new Data(columns[0], columns[1], columns[2], columns[3], columns[4], columns[5], columns[6]);
                _dataTable[Key(columns[0])] = data;
            }
        }

        /// <summary>A numeric id is named by four digits at least, as the texts name it.</summary>
        private static string Key(string id)
        {
            int code;
            return int.TryParse(id, out code) ? code.ToString("0000") : id;
        }

        public static Data FindData(int errorCode)
        {
            return FindData(errorCode.ToString());
        }

        public static Data FindData(string errorName)
        {
            Data data;
            if (_dataTable.TryGetValue(Key(errorName), out data))
            {
                return data;
            }
            return new Data(errorName, Data.NONE, Data.NONE, "0", ((int)Data.ButtonType.OK).ToString(), ((int)Data.ButtonType._NONE_).ToString(), "0");
        }

        public static DialogBase Create(int errorCode)
        {
            return Create(errorCode.ToString());
        }

        public static DialogBase Create(string errorName)
        {
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(true);
            Setup(dialog, errorName);
            return dialog;
        }

        /// <summary>Makes a dialog already opened show the error: its texts, its buttons and its depth.</summary>
        public static void Setup(DialogBase dialog, string errorName)
        {
            Data data = FindData(errorName);
            dialog.SetSize(DialogBase.Size.M);
            dialog.SetTitleLabel(Wizard.Data.SystemText.Get(data.TitleId));
            dialog.SetText(Wizard.Data.SystemText.Get(data.BodyId), false);
            AddButton(dialog, data.MainButton);
            AddButton(dialog, data.SubButton);
            if (data.PanelDepth > 0)
            {
                dialog.SetPanelDepth(data.PanelDepth);
            }
        }

        private static void AddButton(DialogBase dialog, Data.ButtonType type)
        {
            switch (type)
            {
                case Data.ButtonType.OK:
                    dialog.AddButton(DialogBase.ButtonType.OK, true, null);
                    break;
                case Data.ButtonType.リトライ:
                    dialog.AddButton(DialogBase.ButtonType.Retry, true, null);
                    break;
                case Data.ButtonType.タイトルへ戻る:
                    dialog.AddButton(DialogBase.ButtonType.BackToTitle, true, null);
                    break;
                case Data.ButtonType.ホームへ戻る:
                    dialog.AddButton(DialogBase.ButtonType.BackToHome, true, null);
                    break;
                case Data.ButtonType.アプリ終了:
                    dialog.AddButton(DialogBase.ButtonType.QuitApplication, true, null);
                    break;
                case Data.ButtonType.バージョンアップ:
                    dialog.AddButton(DialogBase.ButtonType.VersionUp, true, null);
                    break;
                case Data.ButtonType.推奨端末一覧:
                    dialog.AddButton(DialogBase.ButtonType.RecommendedList, true, null);
                    break;
            }
        }
    }
}
