/*
 * Shares text, links, hashtags and images through a confirmation dialog that opens a Twitter web
 * intent URL. Each image share first gets a file onto disk (a screenshot, a downloaded texture, a
 * saved path, or a deck image fetched after a maintenance check), then CheckFileExistsAndExecute
 * polls until the file exists before posting. A loading overlay shown at the start is closed on
 * success, or by CloseLoadingAndShowErrorDialog on failure. OnResult reads a comma-separated
 * result string and shows the matching result dialog.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

public class Twitter : MonoBehaviour {
    private const string UNITY_CLASS = "com.unity3d.player.UnityPlayer";
    private const string UNITY_ACTIVITY = "currentActivity";
    private const string TWITTER_URL = "http://twitter.com/intent/tweet?text={0}&url={1}&hashtags={2}";
    private const string SAVED_IMAGE_NAME = "image_saved.png";
    private const int ERROR_CODE_UNKNOWN = 102;
    public const int REQUEST_CODE = 555;
    /// <summary>
    /// Seconds allowed both for an image download and for waiting on a file to appear.
    /// </summary>
    private const float TIMEOUT = 20f;
    private const string OBJECT_NAME = "TwitterShareObject";

    private Wizard.GenerateDeckImageTask _task;

    private void Start() {
        gameObject.name = OBJECT_NAME;
    }

    public static void Logout(Action callback = null) {
    }

    public void TweetWithoutImage(string text, string url, string tags) {
        Post(text, url, tags, null);
    }

    /// <summary>
    /// The screenshot is written to disk later, so the post waits for the file through
    /// CheckFileExistsAndExecute.
    /// </summary>
    public void TweetWithScreenshot(string text, string url, string tags) {
        ScreenCapture.CaptureScreenshot(SAVED_IMAGE_NAME);
        string imageFilename = GetImagePath();
        UIManager.GetInstance().createInSceneCenterLoading(true, false, true, null);
        StartCoroutine(CheckFileExistsAndExecute(() => {
            Post(text, url, tags, imageFilename);
            UIManager.GetInstance().closeInSceneCenterLoading(true, false);
        }, imageFilename, isTimeout => {
            CloseLoadingAndShowErrorDialog(isTimeout);
        }));
    }

    /// <summary>
    /// Chain: download and write the PNG, then wait for the file, post, close the loading overlay
    /// and run the callback; a download failure goes straight to the error dialog.
    /// </summary>
    public void TweetWithDownloadImage(string text, string url, string tags, string imageUrl, Action callback = null) {
        string imageFilename = GetImagePath();
        UIManager.GetInstance().createInSceneCenterLoading(true, false, true, null);
        Action onDownloaded = () => {
            StartCoroutine(CheckFileExistsAndExecute(() => {
                Post(text, url, tags, imageFilename);
                UIManager.GetInstance().closeInSceneCenterLoading(true, false);
                if (callback != null) {
                    callback();
                }
            }, imageFilename, isTimeout => {
                CloseLoadingAndShowErrorDialog(isTimeout);
            }));
        };
        StartCoroutine(DownloadImage(imageUrl, imageFilename, onDownloaded, CloseLoadingAndShowErrorDialog));
    }

    public void TweetWithSavedImage(string text, string hashtags, string imagePath, Action callback = null) {
        UIManager.GetInstance().createInSceneCenterLoading(true, false, true, null);
        StartCoroutine(CheckFileExistsAndExecute(() => {
            Post(text, "", hashtags, imagePath);
            UIManager.GetInstance().closeInSceneCenterLoading(true, false);
            if (callback != null) {
                callback();
            }
        }, imagePath, isTimeout => {
            CloseLoadingAndShowErrorDialog(isTimeout);
        }));
    }

    /// <summary>
    /// Each argument is URL-escaped before it fills the intent template.
    /// </summary>
    private static string MakeIntentUrl(string text, string url, string tags) {
        return string.Format(TWITTER_URL, UnityWebRequest.EscapeURL(text), UnityWebRequest.EscapeURL(url), UnityWebRequest.EscapeURL(tags));
    }

    /// <summary>
    /// Example: "hi", "u", "a,,b" gives "hi u #a #b", since empty tags are dropped.
    /// </summary>
    private static string FormatText(string text, string url, string tags) {
        if (!string.IsNullOrEmpty(url)) {
            text = text + " " + url;
        }
        if (!string.IsNullOrEmpty(tags)) {
            foreach (string tag in tags.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries)) {
                text = text + " #" + tag;
            }
        }
        return text;
    }

    /// <summary>
    /// The back key is enabled while the dialog is open, and its previous state is restored on
    /// close.
    /// </summary>
    private void ShowDialogUrl(string text, string url, string tags) {
        bool isBackKeyEnable = GameMgr.GetIns().GetInputMgr().isBackKeyEnable;
        GameMgr.GetIns().GetInputMgr().isBackKeyEnable = true;
        Wizard.SystemText systemText = Wizard.Data.SystemText;
        DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
        dialog.SetTitleLabel(systemText.Get("Card_0161"));
        dialog.SetText(systemText.Get("Common_0208"), false);
        dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
        dialog.SetButtonText(systemText.Get("Dia_Web_001_Button"), null, null, null);
        dialog.onPushButton1 = () => {
            Application.OpenURL(MakeIntentUrl(text, url, tags));
        };
        dialog.OnClose = () => {
            GameMgr.GetIns().GetInputMgr().isBackKeyEnable = isBackKeyEnable;
        };
    }

    /// <summary>
    /// Only text, url and tags reach the dialog.
    /// </summary>
    private void Post(string text, string url, string tags, string imageFilename) {
        ShowDialogUrl(text, url, tags);
    }

    private IEnumerator DownloadImage(string url, string filename, Action action, Action<bool> onError) {
        using (UnityWebRequest request = UnityWebRequestTexture.GetTexture(url)) {
            request.SendWebRequest();
            bool isTimeout = false;
            float startDownloadTime = Time.time;
            // Polls every frame until the request is done or more than TIMEOUT seconds have
            // passed.
            while (!request.isDone && !isTimeout) {
                isTimeout = Time.time - startDownloadTime > TIMEOUT;
                yield return null;
            }
            if (request.error != null || isTimeout) {
                onError(isTimeout);
                request.Dispose();
            } else {
                // The texture is re-encoded as PNG and destroyed before the file is written, and
                // the callback runs only after the write.
                Texture2D texture = DownloadHandlerTexture.GetContent(request);
                request.Dispose();
                byte[] bytes = texture.EncodeToPNG();
                Destroy(texture);
                File.WriteAllBytes(filename, bytes);
                action();
            }
        }
    }

    private IEnumerator CheckFileExistsAndExecute(Action onFileExists, string filePath, Action<bool> onError) {
        bool isFileTimeout = false;
        float startWaitTime = Time.time;
        // Waits at most TIMEOUT seconds; the final File.Exists decides, and when the file never
        // appears onError receives false, which shows the generic error dialog.
        while (!File.Exists(filePath) && !isFileTimeout) {
            isFileTimeout = Time.time - startWaitTime > TIMEOUT;
            yield return null;
        }
        if (File.Exists(filePath)) {
            onFileExists();
        } else {
            onError(false);
        }
    }

    /// <summary>
    /// Every share path uses this same file, so each share overwrites the previous image.
    /// </summary>
    private static string GetImagePath() {
        return (Application.isMobilePlatform ? Application.persistentDataPath + "/" : "") + SAVED_IMAGE_NAME;
    }

    /// <summary>
    /// A timeout gives the no-retry timeout dialog; any other failure gives error code 102.
    /// </summary>
    private void CloseLoadingAndShowErrorDialog(bool isTimeout) {
        UIManager.GetInstance().closeInSceneCenterLoading(true, false);
        if (isTimeout) {
            Wizard.ErrorDialog.Dialog.Create("TIMEOUT_NORETRY");
            return;
        }
        Wizard.ErrorDialog.Dialog.Create(ERROR_CODE_UNKNOWN);
    }

    public void TweetDataFromPortal(int[] cardIds, CardBasePrm.ClanType clan, Wizard.GenerateDeckCodeTask.SubmitDeckType submitType, int[] phantomCardIdList) {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
        StartTweet(cardIds, clan, submitType, phantomCardIdList);
    }

    private void StartTweet(int[] cardIds, CardBasePrm.ClanType clan, Wizard.GenerateDeckCodeTask.SubmitDeckType submitType, int[] phantomCardIdList) {
        UIManager.GetInstance().createInSceneCenterLoading(false, false, true, null);
        // Runs after the maintenance task whatever resultCode it reports, and only then requests
        // the deck image.
        Action<Cute.NetworkTask.ResultCode> onMaintenanceChecked = (Cute.NetworkTask.ResultCode resultCode) => {
            _task = new Wizard.GenerateDeckImageTask();
            _task.SetParameter((int)clan, submitType, cardIds, phantomCardIdList);
            StartCoroutine(Cute.Toolbox.NetworkManager.Connect(_task, GetImageResponse, null, null, false, false, true, true));
        };
        Wizard.GenerateDeckImageMaintenanceTask maintenanceTask = new Wizard.GenerateDeckImageMaintenanceTask();
        StartCoroutine(Cute.Toolbox.NetworkManager.Connect(maintenanceTask, onMaintenanceChecked, null, null, true, false, true, true));
    }

    /// <summary>
    /// Writes the returned image to the shared path, keeps the message and clears _task before
    /// waiting for the file and posting without url or tags.
    /// </summary>
    private void GetImageResponse(Cute.NetworkTask.ResultCode error) {
        string imageFilename = GetImagePath();
        File.WriteAllBytes(imageFilename, _task.ImageBytes);
        string text = _task.TwitterMessage;
        _task = null;
        StartCoroutine(CheckFileExistsAndExecute(() => {
            Post(text, "", "", imageFilename);
            UIManager.GetInstance().closeInSceneCenterLoading(true, false);
        }, imageFilename, isTimeout => {
            CloseLoadingAndShowErrorDialog(isTimeout);
        }));
    }

    /// <summary>
    /// The result is "status,requestCode": a request code other than REQUEST_CODE is ignored, and a
    /// missing one is accepted. "1,555" shows Dia_Share_001, while "0" shows Dia_Share_002.
    /// </summary>
    public void OnResult(string result) {
        string[] parts = result.Split(new char[] { ',' });
        if (parts.Length > 1 && int.Parse(parts[1]) != REQUEST_CODE) {
            return;
        }
        bool isBackKeyEnable = GameMgr.GetIns().GetInputMgr().isBackKeyEnable;
        GameMgr.GetIns().GetInputMgr().isBackKeyEnable = true;
        DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
        dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
        Wizard.SystemText systemText = Wizard.Data.SystemText;
        dialog.SetTitleLabel(systemText.Get("Dia_Share_005"));
        if (int.Parse(parts[0]) == 1) {
            dialog.SetText(systemText.Get("Dia_Share_001"), false);
        } else {
            dialog.SetText(systemText.Get("Dia_Share_002"), false);
        }
        dialog.OnClose = () => {
            GameMgr.GetIns().GetInputMgr().isBackKeyEnable = isBackKeyEnable;
        };
    }
}
