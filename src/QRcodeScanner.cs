/*
 * Reads QR codes from the device camera with ZXing. Once webcam permission is granted, it streams
 * the first camera into a RawImage at a requested 400x300. While scanning, it decodes a frame
 * roughly twice a second. The first decoded text goes to txtQrcode, and then scanning and the
 * camera both stop. Disabling the component stops the camera, and enabling it resumes only if no
 * code has been read yet.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using ZXing;

/// <summary>
/// 二维码识别
/// </summary>
public class QRcodeScanner : MonoBehaviour
{
    
    /// <summary>
    /// 识别结果
    /// </summary>
    public Color32[] data;        

    #region 视屏远程加载变量
    private bool isScan;
    /// <summary>
    /// 材质贴图(视频远程)
    /// </summary>
    public RawImage cameraTexture;
    public Text txtQrcode;

    /// <summary>
    /// 摄像机采集视屏
    /// </summary>
    private WebCamTexture webCameraTexture;

    private BarcodeReader barcodeReader;

    private float timer;
    #endregion
    // Use this for initialization
    IEnumerator Start()
    {
        barcodeReader = new BarcodeReader();
        
        yield return Application.RequestUserAuthorization(UserAuthorization.WebCam);  
        if (Application.HasUserAuthorization(UserAuthorization.WebCam))
        {
            string devicesName = WebCamTexture.devices[0].name;
            webCameraTexture = new WebCamTexture(devicesName, 400, 300);
            cameraTexture.texture = webCameraTexture;
            webCameraTexture.Play();
            isScan = true;
        }
    }

    private void OnEnable()
    {
        if (isScan && webCameraTexture != null)
        {
            webCameraTexture.Play();
        }
    }

    private void OnDisable()
    {
        if (webCameraTexture != null)
        {
            webCameraTexture.Stop();
        }
    }

    /// <summary>
    /// This is the last screen width seen, so the rotation is redone only when the width changes;
    /// in portrait the preview turns -90 degrees about Z.
    /// </summary>
    int width;
    private void ScreenChange()
    {
        if (width == Screen.width) return;
        width = Screen.width;
        if (width > Screen.height)
        {//横屏 
            cameraTexture.transform.localEulerAngles = Vector3.zero;
        }
        else
        {//竖屏
            cameraTexture.transform.localEulerAngles = new Vector3(0, 0, -90);
        }
    }
    // Update is called once per frame
    void Update()
    {
        ScreenChange();
        if (isScan)
        {
            timer += Time.deltaTime;
            // The timer resets after each scan starts, which spaces scans about half a second
            // apart.
            if (timer > 0.5f)
            {
                StartCoroutine(ScanQRcode());
                timer = 0;
            }
        }
    }

    IEnumerator ScanQRcode()
    {
        // Waiting for the end of the frame before reading the camera pixels into data.
        yield return new WaitForEndOfFrame();
        //获取当前照相机的照片
        data = webCameraTexture.GetPixels32();
        DecodeQR(webCameraTexture.width, webCameraTexture.height);
    }

    private void DecodeQR(int width, int height)
    {
        var result = barcodeReader.Decode(data, width, height);
        if (result != null)
        {
            txtQrcode.text = result.Text;
            isScan = false;
            webCameraTexture.Stop();
        }
    }
}
