/*
 * Clicking the label opens the URL found under the last UI camera hit point in the web view. An
 * empty result is ignored.
 */
using UnityEngine;

/// <summary>
/// 通过 OnClick 指定された URLを開く。
/// UILabel にアタッチして使う。
/// </summary>
public class OpenURLOnClick : MonoBehaviour
{
    public UILabel ClickedUrlLabel { private get; set; }

    void OnClick()
    {
        string clickedUrl = ClickedUrlLabel.GetUrlAtPosition(UICamera.lastHit.point);

        if (!string.IsNullOrEmpty(clickedUrl))
        {
            UIManager.GetInstance().WebViewHelper.OpenUrl(clickedUrl);
        }
    }
}
