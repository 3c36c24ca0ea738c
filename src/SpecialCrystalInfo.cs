/*
 * Holds one special crystal offer, built from one entry of the server's list together with the
 * whole response. The constructor reads the required keys directly. It fills the extra result
 * dialog fields only when the entry has ex_dialog_img; otherwise it sets fixed empty values. Every
 * property is read-only from outside.
 */
using System;
using Wizard;
using LitJson;
using Extensions;

public class SpecialCrystalInfo
{
  public string ProductId
  {
    get;
    private set;
  }
  public int AvailablePurchaseCount
  {
    get;
    private set;
  }
  public RemainTime RemainTime
  {
    get;
    private set;
  }
  public string DialogTitle
  {
    get;
    private set;
  }
  public string DialogBGImageFileName
  {
    get;
    private set;
  }
  public bool EnableExtraResult
  {
    get;
    private set;
  }
  public int ExtraResultPurchaseCount
  {
    get;
    private set;
  }
  public string ExtraResultDialogBGImageFileName
  {
    get;
    private set;
  }
  public string ResultDialogNextSceneClick
  {
    get;
    private set;
  }
  public string ResultDialogNextSceneStatus
  {
    get;
    private set;
  }
  public string Status
  {
    get;
    private set;
  }

  public SpecialCrystalInfo(JsonData json, JsonData responseData)
  {
    this.ProductId = json["product_id"].ToString();
    this.AvailablePurchaseCount = json["available_purchase_num"].ToInt();
    // The countdown takes the server time from the response's data_headers, not from the entry,
    // which is why the full response is passed in.
    this.RemainTime = new RemainTime(json["end_time"].ToString(), responseData["data_headers"]["servertime"].ToDouble());
    this.DialogTitle = json["dialog_top_title"].ToString();
    this.DialogBGImageFileName = json["dialog_top_img"].ToString();
    this.Status = json["status_id"].ToString();
    // The presence of ex_dialog_img alone switches this branch on, so the other ex_dialog keys
    // must then be present too.
    if (json.Keys.Contains("ex_dialog_img"))
    {
      this.EnableExtraResult = true;
      this.ExtraResultPurchaseCount = json["ex_dialog_condtion_available_purchase_num"].ToInt();
      this.ExtraResultDialogBGImageFileName = json["ex_dialog_img"].ToString();
      this.ResultDialogNextSceneClick = json["ex_dialog_click"].ToString();
      this.ResultDialogNextSceneStatus = json["ex_dialog_status"].ToString();
      return;
    }
    // Without the extra dialog, the count is -1 and the three texts are empty strings rather than
    // null.
    this.EnableExtraResult = false;
    this.ExtraResultPurchaseCount = -1;
    this.ExtraResultDialogBGImageFileName = string.Empty;
    this.ResultDialogNextSceneClick = string.Empty;
    this.ResultDialogNextSceneStatus = string.Empty;
  }
}
