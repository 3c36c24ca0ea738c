/*
 * Turns scanned QR text into in-game actions and builds QR images for sharing. A scan result
 * enters through OnCodeScannerFinish, which keeps only the text after the last "code=", and
 * DispatchQRCode then matches a four-letter prefix from QRParamList and passes the rest to that
 * type's handler. Each handler decodes its payload through Base64Utility and opens a dialog whose
 * button or close event starts the action. Generation runs the other way: a GenerateFrom method
 * encodes its fields, GenerateQRCode adds the prefix and a URL, writes a 256x256 PNG under
 * persistentDataPath and reports the path through the stored callback. QRParamList must stay in
 * the same order as QRType, because both directions index it by the enum value.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using System;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.IO;

using Modules;
using System.Reflection.Emit;
using Cute;

namespace Zenvalor
{
    using static Cute.Toolbox;
    /// <summary>
    /// Static holder; all of its state (callback, last image path, watch flag, convention deck
    /// list) is shared by every caller.
    /// </summary>
    public class QRCodeMgr
    {
        // QRCODEの種類
        public enum QRType
        {
            // そのた
            None,

            // デッキ
            DeckEdit,

            // ともだち
            Friend,

            // リプレイ
            Replay,

            // 部屋対戦
            RoomBattle,

            // オフライン大会
            OfflineFast,

            // データ引き継ぎ
            DataTransaction,

            // 種類の数
            Lenght
        }

        /// <summary>
        /// Passed to GenerateFromDeckEdit; any value other than None makes it log the generated
        /// deck code before the image is built.
        /// </summary>
        public enum QRLogType
        {
            None = 0,

            CreateDeck,

            Share,
        }

        /// <summary>
        /// One row of QRParamList, describing how a single QRType is recognised, handled and
        /// generated.
        /// </summary>
        private struct QRParam
        {
            /// <summary>
            /// Text that starts the payload for this type; the None row uses an empty string, which
            /// matches any payload.
            /// </summary>
            public string QRPrefix;
            /// <summary>
            /// Receives the payload with QRPrefix already cut off.
            /// </summary>
            public Action<string> QRFunc;
            /// <summary>
            /// Name of a public static method that GenerateCodeByParams finds by reflection; an
            /// empty name sends that call to the None fallback.
            /// </summary>
            public string QRGenerateFunc;
            /// <summary>
            /// When true, the handler is refused while the Title scene is showing and the
            /// out-of-game dialog appears instead.
            /// </summary>
            public bool IsOutSideGameError;

            public QRParam(string pre, Action<string> func, string genFunc, bool isOutSideError)
            {
                this.QRPrefix = pre;
                this.QRFunc = func;
                this.QRGenerateFunc = genFunc;
                this.IsOutSideGameError = isOutSideError;
            }
        }

        // QRCODEの接頭辞
        private static QRParam[] QRParamList = new QRParam[] {
                new QRParam("",   DispatchToOtherQR,         "",                         true),
                new QRParam("AADE", DispatchToDeckEditForQRFunc, "GenerateFromDeckEdit",    true),
                new QRParam("AAFR", DispatchToFriend,            "GenerateFromFriend",      true),
                new QRParam("AARP", DispatchToReplay,            "GenerateFromReplay",      true),
                new QRParam("AARB", DispatchToRoomBattle,        "GenerateFromRoomBattle",  true),
                new QRParam("AAOF", DispatchToOfflineFast,       "GenerateFromOfflineFast", false),
                new QRParam("AADT", DispatchToDataTransaction,       "",                    false),
            };

        /// <summary>
        /// Marker inside web QR text; everything after its last occurrence is treated as the
        /// in-game payload.
        /// </summary>
        private static string WebQRCodeSeparator = "code=";

        // データ引き継ぎのエラーコード
        private const int ResultTransUuidTransed = 98203;
        /// <summary>
        /// These values, like ResultTransUuidTransed, are compared with the integer passed to the
        /// data-transfer failure callbacks; any other code shows no dialog there.
        /// </summary>
        private const int ResultTransClosed = 98204;
        private const int ResultBadPassword = 98206;
        private const int ResultViewerIdAlreadyUsed = 98207;
        private const int ResultReissueLocked = 98208;


        // 暗号化・複合化key
        private static byte[] AES_Key { get { return Convert.FromBase64String("AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA="); } }

        // 暗号化・複合化vi
        private static byte[] AES_IV { get { return Convert.FromBase64String("AAAAAAAAAAAAAAAAAAAAAA=="); } }

        // base64utility
        public static Base64str Base64Utility = new Base64str("UTF-8", AES_Key, AES_IV);

        // ルームマッチで観戦の場合
        public static bool RoomBattleIsWatch = false;

        /// <summary>
        /// When set, and offline convention mode is on, DispatchToDeckEdit rejects deck codes whose
        /// class is in this list; null turns that check off.
        /// </summary>
        public static Wizard.ConventionDeckList _conventionDeckList = null;


        // QRCODEを振り分ける
        private static void DispatchQRCode(string qr_code)
        {
            // Covers decoding, type detection and the handler call itself, so a bad payload (for
            // example a non-numeric friend id that int.Parse rejects) ends in the generic dialog.
            // Code inside dialog button delegates runs later and is outside this try.
            try
            {
                // 復号
                string decrypt_qr = DecryptQRCode(qr_code);

                // CheckQRType stops at the None row at worst, so the index below is always inside
                // QRParamList.
                QRType qr_type = CheckQRType(decrypt_qr);
                // Example: "AAFR" followed by "xyz" is typed Friend, and cutting the
                // four-character prefix leaves "xyz" for DispatchToFriend.
                string result_qr = decrypt_qr.Substring(QRParamList[(int)qr_type].QRPrefix.Length);

                // Handlers run only when the current scene allows them; otherwise
                // CheckOutSideGameError has already shown its dialog.
                if (CheckOutSideGameError(QRParamList[(int)qr_type]))
                {
                    // The handler normally only opens a dialog; the real work starts from that
                    // dialog's button or close delegate.
                    QRParamList[(int)qr_type].QRFunc(result_qr);
                }

            }
            catch (Exception)
            {
                // ここにくるのは、URLへ遷移の場合とWizardでは解釈できないQRコードの場合
                if (CheckOutSideGameError(QRParamList[(int)QRType.None]))
                {
                    // The None row also has IsOutSideGameError set, so on the Title scene the
                    // out-of-game dialog replaces this one; the null argument is fine because
                    // DispatchToOtherQR does not read it.
                    DispatchToOtherQR(null);
                }
            }

        }

        // QRCODEを作成する
        public static string GenerateQRCode(QRType type, string src, Action<bool, string> callback, bool isShowLogo = false)
        {

            // The type's prefix goes first so CheckQRType can recognise the payload when it is
            // scanned back.
            string dst = QRParamList[(int)type].QRPrefix + src;

            // Only the None type with an empty src gives an empty string, as the None prefix is
            // empty; the text "None" keeps the code from being blank.
            if (string.IsNullOrEmpty(dst))
            {
                dst = "None";
            }

            // 暗号化
            EncryptQRCode(dst);

            // The payload is wrapped in a URL ending in "code=", which SplitWebQRCode later
            // strips.
            string qrcode_content = AttachWebQRCode(type, dst); 

            // Kept in a static field, so a second generation before completion replaces the first
            // caller's callback.
            CallBack_CreateQRCode = callback;

            // LastCreateTexturePath is set by OnCreateQRCodeDone; from this method it is the same
            // qr_code.png path, so the old image is deleted before the new one is written.
            if (!string.IsNullOrEmpty(LastCreateTexturePath) && File.Exists(LastCreateTexturePath))
            {
                File.Delete(LastCreateTexturePath);
            }

            // Renders the full URL text, not just the payload, into a 256x256 texture and encodes
            // it as PNG bytes.
            byte[] texture = QRCode.GenerateQRCode(qrcode_content, 256, 256).EncodeToPNG();
            // WriteAllBytes overwrites any existing file, so each call leaves exactly one
            // qr_code.png.
            File.WriteAllBytes(Application.persistentDataPath + "/qr_code.png", texture);

            // Completion is reported at once, before this method returns; OnCreateQRCodeDone
            // ignores the code and judges success by the file existing.
            OnCreateQRCodeDone(1, Application.persistentDataPath + "/qr_code.png");
            // Returns the encoded text (URL plus payload), which callers can use as a shareable
            // string besides the image.
            return qrcode_content;
        }

        private static void StartCreateQRCode(string content, string fileName, string logoName, bool isShowLogo = true)
        {
            
        }

        public static void Init(MonoBehaviour obj)
        {
            string test = Base64Utility.Encode("123");
        }

        /// <summary>
        /// Coroutine that removes to_path if it exists and then finishes after one frame.
        /// </summary>
        static IEnumerator PrepareQRCodeRes (string from_path, string to_path)
        {
            if (File.Exists(to_path))
            {
                File.Delete(to_path);
            }
        
            yield return null;
        }


        // QRCODE作成カールバック
        private static Action<bool, string> CallBack_CreateQRCode;

        // 最後に作成したQRCODEのTEXTUREパス
        private static string LastCreateTexturePath;

        // QRCODEを暗号化
        private static string EncryptQRCode(string src)
        {
            // Returns its input unchanged, so the generated payload is the plain prefix plus data.
            return src;
        }

        // QRCODEを複合化
        private static string DecryptQRCode(string src)
        {
            // Returns its input unchanged, mirroring EncryptQRCode, so scanned text is parsed
            // as-is.
            return src;
        }

        // QRCODEの種類を判定
        private static QRType CheckQRType(string src)
        {
            // Walks from the last row down to row 0; the None row at index 0 has an empty prefix
            // and so acts as the catch-all.
            for (int i = (int)QRType.Lenght - 1; i >= 0; --i)
            {
                string prefix = QRParamList[i].QRPrefix;
                // IndexOf returning 0 means src starts with the prefix; an empty prefix always
                // returns 0.
                if(src.IndexOf(prefix) == 0)
                {
                    return (QRType)i;
                }
            }

            return QRType.None;
        }

        // QRCODE読み込み終了
        public static void OnCodeScannerFinish(int code, string data)
        {
            // Only a successful scan is parsed; the scanned text may be a full web URL or a bare
            // payload.
            if (code == (int)NetNativeIF.CODE_SCANNING_RESULT.SUCCESS_WITHOUT_UI)
            {

                data = SplitWebQRCode(data);
                DispatchQRCode(data);
            }
            else if (code != (int)NetNativeIF.CODE_SCANNING_RESULT.CANCEL && UIManager.GetInstance().GetCurrentScene() != UIManager.ViewScene.Title)
            {
                // Any failure other than a cancel, outside the Title scene, shows the read-error
                // dialog.
                ScannerError();
            }
            else if (code != (int)NetNativeIF.CODE_SCANNING_RESULT.CANCEL)
            {
                // A failure on the Title scene shows the out-of-game dialog instead; a cancel
                // shows nothing in any scene.
                ScannerOutSideGameError();
            }
        }

        // ゲーム外のQRコードを解釈する
        private static string SplitWebQRCode(string data)
        {
            // LastIndexOf picks the final "code=", so for text ending in "?code=AAFRabc" the
            // result is "AAFRabc"; text with no marker is returned unchanged.
            int code_id = data.LastIndexOf(WebQRCodeSeparator);
            if (code_id != -1)
            {
                return data.Substring(code_id + WebQRCodeSeparator.Length);
            }

            return data;
        }

        // ゲーム外のQRコードを生成する
        private static string AttachWebQRCode(QRType type, string data)
        {
            // With the official-web flag off, every type uses the Nt_QrCode_005 base text; with it
            // on, deck codes use Nt_Url_015 and all other types Nt_Url_010.
            if (!OpenFlagMgr.IsEnabled(OpenFlagType.QRCODE_OPEN_OFFICIAL_WEB_FLAG))
            {
                return Wizard.Data.SystemText.Get("Nt_QrCode_005") + WebQRCodeSeparator + data;
            }

            switch (type)
            {
                case QRType.DeckEdit:
                    return Wizard.Data.SystemText.Get("Nt_Url_015") + WebQRCodeSeparator + data;
                default:
                    return Wizard.Data.SystemText.Get("Nt_Url_010") + WebQRCodeSeparator + data;
            }
        }

        // QRCODE作成終了
        public static void OnCreateQRCodeDone(int code, string data)
        {
            // Success needs a non-empty path to an existing file; the code argument plays no part.
            bool success = !string.IsNullOrEmpty(data) && File.Exists(data);

            // 最後に作成したQRCODEのTEXTUREパス
            LastCreateTexturePath = data;

            //　呼び出し元へ通知
            CallBack_CreateQRCode.Call(success, data);
        }

        // ゲーム外からの遷移できるか判定
        private static bool CheckOutSideGameError(QRParam param)
        {
            // Refuses only types flagged IsOutSideGameError while on Title; OfflineFast and
            // DataTransaction are not flagged and run there.
            if (param.IsOutSideGameError && (UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.Title))
            {
                // Shows its own dialog, so callers simply skip the handler when this returns
                // false.
                ScannerOutSideGameError();
                return false;
            }

            return true;
        }

        // ゲーム外QRcodeを読み込んだとき、発生
        private static void ScannerOutSideGameError ()
        {
            // Dialog for a code read on the Title scene, where in-game actions are not allowed.
            DialogBase db = (DialogBase)UIManager.GetInstance().CreateDialogClose(false);
            db.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
            db.SetTextAlignment(NGUIText.Alignment.Center);
            db.SetSize(DialogBase.Size.S);
            db.SetPanelDepth(500);
            db.SetTitleLabel(Wizard.Data.SystemText.Get("Nt_QrCode_001"));
            db.SetText(Wizard.Data.SystemText.Get("Nt_QrCode_006"));
        }

        // QRCODE解読エラー
        private static void ScannerError()
        {
            // Dialog for a scan that failed outright, as opposed to one that read text the game
            // cannot use.
            DialogBase db = (DialogBase)UIManager.GetInstance().CreateDialogClose(false);
            db.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
            db.SetTextAlignment(NGUIText.Alignment.Center);
            db.SetSize(DialogBase.Size.S);
            db.SetPanelDepth(500);
            db.SetTitleLabel(Wizard.Data.SystemText.Get("Nt_QrCode_001"));
            db.SetText(Wizard.Data.SystemText.Get("Nt_QrCode_002"));
        }


        /// <summary>
        /// Dialog for text that could not be parsed or has no known prefix; it shows the same
        /// content whatever src is.
        /// </summary>
        private static void DispatchToOtherQR(string src)
        {
            DialogBase db = (DialogBase)UIManager.GetInstance().CreateDialogClose(false);
            db.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
            db.SetTextAlignment(NGUIText.Alignment.Center);
            db.SetSize(DialogBase.Size.S);
            db.SetPanelDepth(500);
            db.SetTitleLabel(Wizard.Data.SystemText.Get("Nt_QrCode_003"));
            db.SetText(Wizard.Data.SystemText.Get("Nt_QrCode_004"));
        }

        // 汎用的なQRCODE作成

        public static string GenerateCodeByParams(QRCodeMgr.QRType qrType, Action<bool, string> callback, object[] urlParams)
        {
            // Looks up the generator by name; it must be public and static, and one parameter
            // must be the callback.
            MethodInfo func =
                typeof(QRCodeMgr).GetMethod(QRParamList[(int)qrType].QRGenerateFunc);
            // Null when no public method carries the stored name, which includes the empty names
            // of the None and DataTransaction rows.
            if (func != null)
            {
                ParameterInfo[] param = func.GetParameters();
                object[] conv_param = new object[param.Length];
                // urlParams fills the leading slots; the callback then goes into the slot typed
                // Action<bool, string>. urlParams must not reach that slot, or the callback
                // replaces a value, and a longer array throws. Optional parameters left unset (such as
                // logType) stay null, so Invoke needs every parameter supplied by position.
                for (int i = 0; i < urlParams.Length; i++)
                {
                    Type paramType = param[i].ParameterType;
                    conv_param[i] = urlParams[i];
                }
                // Finds the last Action<bool, string> parameter; if none exists, the callback goes
                // in the final slot. Example: GenerateFromFriend with urlParams {123} gets slot 0
                // = 123 and slot 1 = callback.
                int cb_index = Array.FindLastIndex(param, p => p.ParameterType == typeof(Action<bool, string>));
                conv_param[cb_index < 0 ? param.Length - 1 : cb_index] = callback;
                // Static method, so the target is null; each generator returns the string from
                // GenerateQRCode.
                return (string)func.Invoke(null, conv_param);

            }
            else
            {
                // Fallback builds a None code, whose content becomes "None" wrapped in the base
                // URL text.
                return GenerateQRCode(QRType.None, "", callback);
            }

        }

        //デッキ
        public static string GenerateFromDeckEdit(int deck_class, int deck_code_type, int[] card_list
            , Action<bool, string> callback, QRLogType logType = QRLogType.None)
        {
            // デッキをQRCODEで表示
            string src = NtDeckLongCode.ConvToLongCode(deck_class, deck_code_type, card_list);

            // Logging is done only when the caller asks for it; GenerateCodeByParams leaves this
            // argument unset.
            if (logType != QRLogType.None)
            {
                // The same long code that goes into the QR payload is logged with its class and
                // card list.
                BrivoRix.NtDRPF.CreateDeckLongCode(src, logType, deck_class, card_list);
            }

            // The prefix is added inside GenerateQRCode, so src here is the bare long code.
            return GenerateQRCode(QRType.DeckEdit, src, callback);
        }

        /// <summary>
        /// Adapter with the Action&lt;string&gt; shape QRParamList needs; scanned decks never get a
        /// button callback.
        /// </summary>
        public static void DispatchToDeckEditForQRFunc(string src)
        {
            // No callback, so the create-deck dialog's buttons only change format and check for an
            // empty slot.
            DispatchToDeckEdit(src,null);
        }

        public static void DispatchToDeckEdit(string src,Action clickButtonCallBack = null)
        {
            // Records use of the scanned code before it is parsed.
            BrivoRix.NtDRPF.UseDeckLongCode(src);
            
            // The parsed clan and card ids go into shared Wizard.Data state, which
            // showCreateDeckSuccess reads later when it builds the deck.
            DeckBuilder.GetDeckDataFromCode deckDataFromCode = NtDeckLongCode.ConvToCardList(src);
            Wizard.Data.DeckDataFromDeckCode.clan_id  = deckDataFromCode.clan_id;
            Wizard.Data.DeckDataFromDeckCode.card_ids = deckDataFromCode.card_ids;
            
            // Starts false, so outside convention mode, or with no list, the deck is always
            // offered.
            bool isConventionDeck = false;
            if (Convention.Offline.IsConventionMode)
            {
                if (_conventionDeckList != null)
                {
                    List<int> deckClassList = _conventionDeckList.GetConventionDeckClassList();
                    // Linear search; the first matching class is enough to reject the code.
                    for (int i = 0; i < deckClassList.Count; i++)
                    {
                        if (deckClassList[i] == Wizard.Data.DeckDataFromDeckCode.clan_id)
                        {
                            isConventionDeck = true;
                            break;
                        }
                    }
                }
            }
            // A rejected deck gets an error dialog and returns without the create dialog or
            // clickButtonCallBack.
            if (isConventionDeck)
            {
                DialogBase err = UIManager.GetInstance().CreateDialogClose(false);
                err.SetTitleLabel(Wizard.Data.SystemText.Get("ErrorHeader_10002"));
                err.SetText(Wizard.Data.SystemText.Get("Arena_0067"));
                err.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
                err.SetPanelDepth(2000);
                err.SetSize(DialogBase.Size.M);
                // Closing the error clears the pending deck name so the deck editor does not keep
                // a stale one.
                err.OnClose = delegate () {
                    Wizard.DeckCardEdit.DeckCardEditUI.CurrentDeckName = null;
                };
                return;
            }
            // A fresh dialog is passed in, so showCreateDeckSuccess's null fallback is not used on
            // this path.
            showCreateDeckSuccess(UIManager.GetInstance().CreateDialogClose(false), clickButtonCallBack);
        }


        // ともだちを共有
        public static string GenerateFromFriend(Int32 friend_viewer_id, Action<bool, string> callback)
        {
            // The viewer id's decimal text is URL-safe encoded so the payload survives inside the
            // web URL.
            string src = Base64Utility.EncodeUrl(friend_viewer_id.ToString());
            return QRCodeMgr.GenerateQRCode(QRType.Friend, src, callback);
        }

        // Friend 呼び出し
        private static void DispatchToFriend(string src)
        {
            // Reverses GenerateFromFriend; text that int.Parse rejects throws into
            // DispatchQRCode's catch.
            string decoded_src = Base64Utility.DecodeUrl(src);

            int viewer_id = int.Parse(decoded_src);
            // Captured by the close delegate, which runs after this method returns.
            int recommend_viewer_id = viewer_id;

            DialogBase db = (DialogBase)UIManager.GetInstance().CreateDialogClose(false);
            db.SetTitleLabel(Wizard.Data.SystemText.Get("Nt_Friend_032"));
            db.SetText(Wizard.Data.SystemText.Get("Nt_Friend_033"));
            db.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
            db.SetPanelDepth(2000);
            // On close, the id is put into the friend search field and the friend screen is
            // opened, so the player still confirms the request there.
            db.OnCloseStart = delegate()
            {
                // ID検索の入力枠に表示するため、ID検索で使用する変数を設定
                Wizard.UIFriend.Friend.SearchViewerId = recommend_viewer_id;
                // フレンド画面へ
                UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Friend);
            };
        }


        // 同行リプレイを共有

        public static string GenerateFromReplay(Int32 viewer_id, Int64 battle_id, Action<bool, string> callback)
        {
            // Joins the two ids with '_', for example 1234 and 5678 give "1234_5678", which
            // DispatchToReplay splits back apart.
            string tmp_src = Convert.ToString(viewer_id) + "_" + battle_id.ToString();
            string src = Base64Utility.EncodeUrl(tmp_src);
            return QRCodeMgr.GenerateQRCode(QRType.Replay, src, callback);
        }


        // 部屋対戦を共有
        public static string GenerateFromRoomBattle(string room_id, Action<bool, string> callback)
        {
            // The room id is encoded as-is; DispatchToRoomBattle keeps only the text before the
            // first '_'.
            string src = Base64Utility.EncodeUrl(room_id);
            return QRCodeMgr.GenerateQRCode(QRType.RoomBattle, src, callback);
        }


        // Replay 呼び出し
        private static void DispatchToReplay(string src)
        {
            // A payload with no '_' leaves one part, and reading separate[1] then throws into
            // DispatchQRCode's catch.
            string decoded_src = Base64Utility.DecodeUrl(src);
            string[] separate = decoded_src.Split('_');

            int viewer_id = int.Parse(separate[0]);
            Int64 replay_id = Int64.Parse(separate[1]);

            DialogBase db = (DialogBase)UIManager.GetInstance().CreateDialogClose(false);
            db.SetTitleLabel(Wizard.Data.SystemText.Get("Nt_Replay_010"));
            db.SetText(Wizard.Data.SystemText.Get("Nt_Replay_011"));
            db.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
            db.SetPanelDepth(2000);
            // The replay is fetched only once the player closes the dialog.
            db.OnCloseStart = delegate()
            {
                // リプレイ取得
                Wizard.ReplayGetShareTask task = new Wizard.ReplayGetShareTask();
                task.SetParameter(viewer_id, replay_id);

                // The result code is not branched on here; the callback reads the replay data the
                // task filled in.
                UIManager.GetInstance().StartCoroutine(NetworkManager.Connect(task, delegate(NetworkTask.ResultCode r)
                {
                    // Saves the replay's player and opponent classes as the last battle classes.
                    Wizard.PlayerPrefsWrapper.SetValue(Wizard.PlayerPrefsWrapper.LAST_BATTLE_DECK_CLASSID,Wizard.Data.ReplayBattleInfo.class_id);
                    Wizard.PlayerPrefsWrapper.SetValue(Wizard.PlayerPrefsWrapper.LAST_BATTLE_ENEMY_CLASSID, Wizard.Data.ReplayBattleInfo.opponent_class_id);

                    //リプレイで取得した環境
                    Wizard.Data.CurrentFormat = Wizard.Data.ParseApiFormat(Wizard.Data.ReplayBattleInfo.deck_format + 1);

                    // The parsed format is clamped to the Rotation..Unlimited range by enum
                    // numeric order, so an out-of-range API value still plays under a valid
                    // format.
                    if ((int)Wizard.Data.CurrentFormat > (int)Wizard.Format.Unlimited)
                    {
                        Wizard.Data.CurrentFormat = Wizard.Format.Unlimited;
                    }
                    else if ((int)Wizard.Data.CurrentFormat < (int)Wizard.Format.Rotation)
                    {
                        Wizard.Data.CurrentFormat = Wizard.Format.Rotation;
                    }

                    // Marks the replay as someone else's before playback, which returns to MyPage.
                    Wizard.Data.ReplayInfo.IsOtherReplay = true;
                    // リプレイ再生
                    Wizard.Replay.ReplayController.StartPlayReplay(UIManager.ViewScene.MyPage);

                }, null, null, true ));
            };
        }


        // 部屋対戦に参加
        public static void DispatchToRoomBattle(string src)
        {
            string decoded_src = Base64Utility.DecodeUrl(src);
            string[] separate = decoded_src.Split('_');

            // Only the first '_'-separated part is used as the room id.
            string room_id = separate[0];

            DialogBase db = UIManager.GetInstance().CreateDialogClose(false);
            db.SetTitleLabel(Wizard.Data.SystemText.Get("Nt_RoomBattle_007"));
            db.SetText(Wizard.Data.SystemText.Get("Nt_RoomBattle_008"));
            db.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
            db.SetPanelDepth(2000);
            // Joining starts from the OK button, not from closing the dialog.
            db.onPushButton1 = delegate ()
            {
                // Joins as watcher when RoomBattleIsWatch is set, otherwise as aggressor, in a
                // free Rotation best-of-one room.
                Action joinRoom = delegate ()
                {
                    // 部屋に参加
                    Wizard.RoomMatch.RoomConnectController.InitializeParameter parm = new Wizard.RoomMatch.RoomConnectController.InitializeParameter(
                        RoomBattleIsWatch ? Wizard.RoomMatch.RoomConnectController.PositionMode.Watch : Wizard.RoomMatch.RoomConnectController.PositionMode.Aggressor,
                        new Wizard.BattleParameter(Wizard.NetworkDefine.ServerBattleType.Free, Wizard.Format.Rotation, Wizard.TwoPickFormat.None,
                        Wizard.RoomMatch.RoomConnectController.BattleRule.Bo1, false), room_id);

                    UIManager.GetInstance().StartCoroutine(MyPageMenu.Instance.BattleMenu.JoinRoom(parm, false));
                    // The flag is cleared after the join starts, so a watch request covers a
                    // single join.
                    RoomBattleIsWatch = false;
                };
                // From the offline-competition watch scene, MyPage's battle menu must load first;
                // the join then runs in OnFinishChangeView after opening room match.
                if (UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.OCFastCompetitionWatch)
                {
                    UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
                    param.MyPageMenuIndex = (int)Zenvalor.MyPageMenuType.BattleMenu;
                    param.OnFinishChangeView = delegate ()
                    {
                        MyPageMenu.Instance.GoToRoomMatch();
                        joinRoom.Call();
                    };
                    UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage, param);
                }
                else
                {
                    // In every other scene the join starts at once.
                    joinRoom.Call();
                }
            };
        }


        // デッキ作成成功時

        private static void showCreateDeckSuccess(DialogBase dialog, Action clickButtonCallBack = null)
        {
            // 空のデッキ枠を取得する
            System.Action<NetworkTask.ResultCode> ChangeViewFromDeckCode = delegate (NetworkTask.ResultCode resultCode)
            {
                // EmptyDeckInfo is filled by the EmptyDeckInfoTask started in checkEmptyDeck; this
                // callback reads it whatever resultCode is.
                if (Wizard.Data.EmptyDeckInfo.CanDeckCreate)
                {
                    // Template deck built from the scanned clan and cards with a fixed sleeve id
                    // and marked complete.
                    DeckData data = new DeckData(Wizard.Format.Max, Wizard.DeckAttributeType.Invalid);
                    data.SetDeckClassID(Wizard.Data.DeckDataFromDeckCode.clan_id);
                    data.SetDeckName("");
                    data.SetDeckSleeveID(3000011);
                    data.SetDeckIsComplete(true);
                    data.SetCardIdList(Wizard.Data.DeckDataFromDeckCode.card_ids.ToList(), false);
                    // Target slot in the format the player picked, placed at the free deck id the
                    // server returned.
                    DeckData ediData = new DeckData(Wizard.Data.CurrentFormat, Wizard.DeckAttributeType.CustomDeck);
                    ediData.SetDeckID(Wizard.Data.EmptyDeckInfo.EmptyDeckID);


                    // The editor gets the template and the target slot, then the deck edit scene
                    // opens.
                    Wizard.DeckCardEdit.DeckCardEditUI.SetBuildDeckEditParameter(data, null, ediData);
                    UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.DeckCardEdit);
                }
                else
                {

                    // With no free deck slot, the dialog's button leads to the deck list page in
                    // the current format.
                    DialogBase data = (DialogBase)UIManager.GetInstance().CreateDialogClose(false);
                    data.SetText(Wizard.Data.SystemText.Get("Dia_BuyBuildDeck_005_Body"));
                    data.SetTitleLabel(Wizard.Data.SystemText.Get("Dia_BuyBuildDeck_005_Title"));
                    data.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
                    data.SetButtonText(Wizard.Data.SystemText.Get("Dia_BuyBuildDeck_005_Button"));
                    data.onPushButton1 = delegate ()
                    {
                        // Notifies any listener of the deck-create menu before the scene changes.
                        NtDeckCreateMenuUI.OnSelectFinally.Call();

                        UIManager.ChangeViewSceneParam viewParam = new UIManager.ChangeViewSceneParam();
                        viewParam.IsUpdateFooterMenuTexture = true;
                        viewParam.MyPageMenuIndex = (int)Zenvalor.MyPageMenuType.DeckInfo;
                        viewParam.IsCutCardMotion = true;
                        UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.NtDeckPage, viewParam, new Wizard.DeckListUIParam(Wizard.Data.CurrentFormat));
                    };
                }
            };

            // 空のデッキ枠を取得
            System.Action checkEmptyDeck = delegate ()
            {
                // Asks for a free slot in CurrentFormat, which the button handlers set just before
                // calling this.
                Wizard.EmptyDeckInfoTask task = new Wizard.EmptyDeckInfoTask();
                task.SetParameter(Wizard.Data.CurrentFormat);
                UIManager.GetInstance().StartCoroutine(NetworkManager.Connect(task, ChangeViewFromDeckCode, null, null, true, false, true, true));
            };

            // 効果音
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_CANCEL);

            // ダイアログの作成

            if (dialog == null)
            {
                // Fallback for callers that do not supply a dialog.
                dialog = UIManager.GetInstance().CreateDialogClose(false);
            }


            // Button 1 is the first blue button, which picks Unlimited; button 2 picks Rotation.
            dialog.SetTitleLabel(Wizard.Data.SystemText.Get("Card_0142"));
            dialog.AddButton(DialogBase.ButtonType.Blue, true, Wizard.Data.SystemText.Get("Common_0155"));
            dialog.AddButton(DialogBase.ButtonType.Blue, true, Wizard.Data.SystemText.Get("Common_0154"));
            dialog.SetPanelDepth(2000);

            // ボタン押されたら
            dialog.onPushButton1 = delegate ()
            {
                // The format must be set before checkEmptyDeck, because the task reads
                // CurrentFormat when it is built.
                Wizard.Data.CurrentFormat = Wizard.Format.Unlimited;
                Wizard.DeckListUI.ntSetFormat(Wizard.Format.Unlimited);
                checkEmptyDeck.Invoke();
                // The caller's callback runs right after the request starts, not after it
                // finishes.
                if (clickButtonCallBack != null) { clickButtonCallBack.Invoke(); }
            };
            dialog.onPushButton2 = delegate ()
            {
                Wizard.Data.CurrentFormat = Wizard.Format.Rotation;
                Wizard.DeckListUI.ntSetFormat(Wizard.Format.Rotation);
                checkEmptyDeck.Invoke();
                if (clickButtonCallBack != null) { clickButtonCallBack.Invoke(); }
            };

            //ToggleList setup.
            GameObject labeltoggle = (GameObject)GameObject.Instantiate<GameObject>(ResourcesManager.LoadObject<GameObject>("UI/NtLabelToggleDialogPart"));
            // The toggle part shows two labels and one foil-preference toggle, with no effect if
            // the prefab lacks NguiObjs.
            NguiObjs parts = labeltoggle.GetComponent<NguiObjs>();
            if (parts != null)
            {
                parts.labels[0].text = Wizard.Data.SystemText.Get("Card_0115");
                parts.labels[1].text = Wizard.Data.SystemText.Get("Card_0207");
                parts.toggles[0].value = Wizard.Data.Load.data._userConfig.IsFoilPreferred;

                // Each toggle change is sent at once as a config update.
                parts.toggles[0].onChange.Add(new EventDelegate(delegate () {
                    Wizard.DeckCardEdit.DeckCardEditUI.SendConfigUpdateFoilPreferred(parts.toggles[0].value);
                }));
            }
            // The toggle part is placed inside the dialog whether or not its labels were set.
            dialog.SetObj(labeltoggle);
        }


        // オフライン大会に参加

        public static string GenerateFromOfflineFast(Int32 room_id, Action<bool, string> callback)
        {
            // The numeric room id is turned into text and encoded; DispatchToOfflineFast reads
            // back the part before the first '_'.
            string tmp_src = Convert.ToString(room_id);
            string src = Base64Utility.EncodeUrl(tmp_src);
            return QRCodeMgr.GenerateQRCode(QRType.OfflineFast, src, callback);
        }


        // オフライン大会 呼び出し
        private static void DispatchToOfflineFast(string src)
        {
            // タイトル画面ならアラート
            if (UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.Title)
            {
                // This type is not flagged IsOutSideGameError, so the Title-scene case is handled
                // here with a competition-specific alert.
                DialogBase alert = (DialogBase)UIManager.GetInstance().CreateDialogClose(false);
                alert.SetTitleLabel(Wizard.Data.SystemText.Get("Nt_Offline_226"));
                alert.SetText(Wizard.Data.SystemText.Get("Nt_Offline_134"));
                alert.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
                alert.SetPanelDepth(2000);
                return;
            }

            string decoded_src = Base64Utility.DecodeUrl(src);
            string[] separate = decoded_src.Split('_');

            // Text that int.Parse rejects throws into DispatchQRCode's catch.
            int room_id = int.Parse(separate[0]);

            DialogBase db = (DialogBase)UIManager.GetInstance().CreateDialogClose(false);
            db.SetTitleLabel(Wizard.Data.SystemText.Get("Nt_Offline_226"));
            db.SetText(Wizard.Data.SystemText.Get("Nt_Offline_227"));
            db.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
            db.SetPanelDepth(2000);
            // Room info is fetched only after the player confirms.
            db.onPushButton1 = delegate ()
            {
                //大会情報取得
                OCFastCompetitionRoomInfoTask task = new OCFastCompetitionRoomInfoTask();
                task.SetParameter(room_id, (int)OCFastCompetitionRoomInfoTask.RoomInfoMode.Member);
                UIManager.GetInstance().StartCoroutine(NetworkManager.Connect(task, delegate (NetworkTask.ResultCode resultCode)
                {
                    // 0 = not playing, 1 = seated at an undecided table, 2 = winner of a decided
                    // table or seated with no room node URL; later tables overwrite earlier ones.
                    int m_OCFastState = 0;
                    if (OCFastCompetitionRoomDetail.CurRoomDetail.current_encounter != null)
                    {
                        foreach (int encounterKey in OCFastCompetitionRoomDetail.CurRoomDetail.current_encounter.Keys)
                        {
                            OCFastCompetitionTable table = OCFastCompetitionRoomDetail.CurRoomDetail.current_encounter[encounterKey];
                            if (table.WinnerViewId == 0 && table.IsInTable(Wizard.PlayerStaticData.UserViewerID))
                            {
                                m_OCFastState = 1;
                                if (string.IsNullOrEmpty(OCFastCompetitionManager.GetInstance().OCFastRoomNodeUrl))
                                {
                                    m_OCFastState = 2;
                                }
                            }
                            else if (table.WinnerViewId != 0 && table.IsInTable(Wizard.PlayerStaticData.UserViewerID) && table.WinnerViewId == Wizard.PlayerStaticData.UserViewerID)
                            {
                                m_OCFastState = 2;
                            }
                        }
                    }

                    // While entry is open, the player enters directly when the room has no
                    // password or already holds a reservation, otherwise a password prompt opens;
                    // the state checks below are skipped.
                    if (OCFastCompetitionRoomDetail.CurRoomDetail.state == OCFastState.entry)
                    {
                        if (!OCFastCompetitionRoomDetail.CurRoomDetail.has_passwd || OCFastCompetitionRoomDetail.CurRoomDetail.reserve_players.ContainsKey(Wizard.PlayerStaticData.UserViewerID))
                        {
                            OCFastCompetitionManager.GetInstance().EnterOCFastRoom(room_id);
                        }
                        else
                        {
                            OCFastCompetitionWatchUI.openOCPassInput(room_id);
                        }
                        return;
                    }

                    if (m_OCFastState > 0)
                    {
                        if (m_OCFastState == 1)
                        {
                            // Resumes a match in progress by copying the recover node URL and
                            // token into the active fields before returning to the competition
                            // scene.
                            OCFastCompetitionManager.GetInstance().OCFastRoomId = OCFastCompetitionRoomDetail.CurRoomDetail.id;
                            OCFastCompetitionManager.GetInstance().OCFastRoomNodeUrl = OCFastCompetitionManager.GetInstance().OCFastRoomRecoverNodeUrl;
                            OCFastCompetitionManager.GetInstance().OCFastToken = OCFastCompetitionManager.GetInstance().OCFastRecoverToken;
                            OCFastCompetitionManager.GetInstance().returnToOCFastScene(null);
                            // Reconnects only when a node URL was actually recovered.
                            if (OCFastCompetitionManager.GetInstance() != null && !string.IsNullOrEmpty(OCFastCompetitionManager.GetInstance().OCFastRoomNodeUrl))
                            {
                                OCFastCompetitionManager.GetInstance().ocfastRecoverBack(false);
                            }
                        }
                        else if (m_OCFastState == 2)
                        {
                            // State 2 re-enters the room by id instead of resuming a table.
                            OCFastCompetitionManager.GetInstance().OCFastRoomId = OCFastCompetitionRoomDetail.CurRoomDetail.id;
                            OCFastCompetitionManager.GetInstance().EnterOCFastRoom(OCFastCompetitionManager.GetInstance().OCFastRoomId);
                        }
                    }
                    else
                    {
                        // Players not seated or winning are sent to the watch hall.
                        OCFastCompetitionWatchUI.onWatchRoomHall();
                    }
                }, null, null, true, false, true, true));
            };
        }

        /// <summary>
        /// The payload is decoded with Decode, not DecodeUrl, into two '&amp;'-joined key=value
        /// pairs; only the values are used, so "x=123&amp;y=abc" gives viewer id "123" and password
        /// "abc". A missing '&amp;' or '=' throws into DispatchQRCode's catch.
        /// </summary>
        private static void DispatchToDataTransaction(string src)
        {
            string decoded_src = Base64Utility.Decode(src);
            string[] viewer_id_sepalate = decoded_src.Split('&');
            string[] viewer_id_param = viewer_id_sepalate[0].Split('=');
            string[] password_param = viewer_id_sepalate[1].Split('=');

            string viewer_id = viewer_id_param[1];
            string password = password_param[1];

            Wizard.SystemText st = Wizard.Data.SystemText;

            DialogBase db = (DialogBase)UIManager.GetInstance().CreateDialogClose(false);
            // Two buttons: confirm starts the transfer and Common_0008 labels the other.
            db.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
            db.SetTextAlignment(NGUIText.Alignment.Center);
            db.SetSize(DialogBase.Size.S);
            db.SetPanelDepth(500);
            // title set
            db.SetTitleLabel(st.Get("Nt_QrCode_007"));
            db.SetText(st.Get("Nt_QrCode_008"));

            db.SetButtonText(
                st.Get("Nt_QrCode_009"),
                st.Get("Common_0008"),
                null,
                null
            );
            // A logged-in player transfers through a server task; otherwise the scanned values
            // feed SignUpLogin.
            db.onPushButton1 = delegate () {
                if (UnisdkMgr.isLogin)
                {
                    // 同じアカウントでログインしていないかチェック
                    if (Cute.Certification.ViewerId == int.Parse(viewer_id))
                    {
                        // Scanning a code for the account already signed in is refused with the
                        // same message as an already-transferred account.
                        UIManager.GetInstance().CreateConfirmationDialog(st.Get("Nt_QrCode_013"), "");
                        return;
                    }

                    // The viewer id is passed as text; only the comparison above parses it.
                    Wizard.DataTransactionTask task = new Wizard.DataTransactionTask();
                    task.SetParameter(viewer_id, password);
                    UIManager.GetInstance().StartCoroutine(NetworkManager.Connect(task, delegate (NetworkTask.ResultCode r)
                    {
                        // 成功したらアプリ終了
                        DialogBase err = UIManager.GetInstance().CreateConfirmationDialog(st.Get("Nt_QrCode_010"), "");
                        // After a successful transfer the app quits whether the player presses OK
                        // or closes the dialog.
                        err.onPushButton1 = delegate () {
                            UIManager.ApplicationQuit();
                        };
                        err.onCloseWithoutSelect = delegate () {
                            UIManager.ApplicationQuit();
                        };
                    }, null, delegate (int r)
                    {
                        // Maps each known server result code to its own message.
                        if (r == ResultTransUuidTransed)
                        {
                            UIManager.GetInstance().CreateConfirmationDialog(st.Get("Nt_QrCode_013"), "");
                        }
                        else if (r == ResultTransClosed)
                        {
                            UIManager.GetInstance().CreateConfirmationDialog(st.Get("Nt_QrCode_014"), "");
                        }
                        else if (r == ResultViewerIdAlreadyUsed)
                        {
                            // This message offers a reset followed by opening the account manager.
                            UIManager.GetInstance().CreateConfirmationDialog(st.Get("Nt_QrCode_015"), st.Get("Nt_QrCode_016"), delegate ()
                            {
                                //アンインストール
                                Wizard.SoftwareReset.exec(null);
                                BrivoRix.Unity3d.SdkU3d.ntOpenManager();
                            }, st.Get("Nt_QrCode_017"));
                        }
                        else if (r == ResultBadPassword)
                        {
                            UIManager.GetInstance().CreateConfirmationDialog(st.Get("Nt_QrCode_018"), "");
                        }
                        else if (r == ResultReissueLocked)
                        {
                            UIManager.GetInstance().CreateConfirmationDialog(st.Get("Nt_QrCode_019"), "");
                        }
                    }, true));
                }
                else
                {
                    // SignUpLogin reads the credentials from these fields rather than from
                    // arguments.
                    UnisdkMgr.GetInstance().viewer_id = viewer_id;
                    UnisdkMgr.GetInstance().passwd = password;
                    // Same success and failure handling as the logged-in path.
                    UnisdkMgr.GetInstance().SignUpLogin(delegate ()
                    {
                        // 成功したらアプリ終了
                        DialogBase err = UIManager.GetInstance().CreateConfirmationDialog(st.Get("Nt_QrCode_010"), "");
                        err.onPushButton1 = delegate () {
                            UIManager.ApplicationQuit();
                        };
                        err.onCloseWithoutSelect = delegate () {
                            UIManager.ApplicationQuit();
                        };
                    }, null, delegate (int r)
                    {
                        if (r == ResultTransUuidTransed)
                        {
                            UIManager.GetInstance().CreateConfirmationDialog(st.Get("Nt_QrCode_013"), "");
                        }
                        else if (r == ResultTransClosed)
                        {
                            UIManager.GetInstance().CreateConfirmationDialog(st.Get("Nt_QrCode_014"), "");
                        }
                        else if (r == ResultViewerIdAlreadyUsed)
                        {
                            UIManager.GetInstance().CreateConfirmationDialog(st.Get("Nt_QrCode_015"), st.Get("Nt_QrCode_016"), delegate ()
                            {
                                //アンインストール
                                Wizard.SoftwareReset.exec(null);
                                BrivoRix.Unity3d.SdkU3d.ntOpenManager();
                            }, st.Get("Nt_QrCode_017"));
                        }
                        else if (r == ResultBadPassword)
                        {
                            UIManager.GetInstance().CreateConfirmationDialog(st.Get("Nt_QrCode_018"), "");
                        }
                        else if (r == ResultReissueLocked)
                        {
                            UIManager.GetInstance().CreateConfirmationDialog(st.Get("Nt_QrCode_019"), "");
                        }
                    });
                    // The fields are blanked as soon as SignUpLogin returns, so they hold the
                    // scanned values only for that call.
                    UnisdkMgr.GetInstance().viewer_id = "";
                    UnisdkMgr.GetInstance().passwd = "";
                }
            };
        }
    }
}
