/*
 * Holds the user's crystal and currency counts and a list of special crystal offers.
 * SetUserCrystalCount copies the counts from JSON, and ParseSpecialCrystal rebuilds the offer
 * list. EnableSpecialCrystal, NeedNewIcon and GetCloseTimeLimit read that list, so
 * ParseSpecialCrystal has to run first, since the property is null until then.
 */
using System;
using System.Collections.Generic;
using Wizard;
using LitJson;
using Extensions;

public class UserCrystalCount : HeaderData
{
  /// <summary>
  /// 晶片の総数を取得、設定
  /// </summary>
  public int total_crystal;
  public int free_crystal;
  public int charge_crystal;
  public int red_ether;
  public int rupy;
	public int _spotcardPoint;
  public string create_time;
  public string update_time;
  public string delete_time;
	public string affected_rows;
	public int last_payment_date;
	public string _lastPaymentId;
	public int _lastPaymentItemBuyNumber;
	public int gacha_crystal;

  private const string ORB_KEY = "orb";

  public List<SpecialCrystalInfo> SpecialCrystalInfo
  {
    get;
    private set;
  }

  public bool EnableSpecialCrystal
  {
    get
    {
      return SpecialCrystalInfo.Count > 0;
    }
  }

  public bool NeedNewIcon
  {
    get
    {
      foreach( var item in SpecialCrystalInfo ) {
        if( item.AvailablePurchaseCount > 0 ) {
          return true;
        }
      }
      return false;
    }
  }

  public RemainTime GetCloseTimeLimit()
  {
    // Keeps the offer whose RemainTime.Second is smallest, with the first one winning ties:
    // seconds 300, 120, 120 return the second offer, and an empty list returns null.
    var minTime = int.MaxValue;
    RemainTime remainTime = null;
    foreach( var item in SpecialCrystalInfo ) {
      if( item.RemainTime.Second < minTime ) {
        minTime = item.RemainTime.Second;
        remainTime = item.RemainTime;
      }
    }
    return remainTime;
  }

  public void SetUserCrystalCount(JsonData data)
  {
    this.total_crystal = data["total_crystal"].ToInt();
    this.free_crystal = data["free_crystal"].ToInt();
    // The server's crystal key fills charge_crystal; gacha_crystal is optional and keeps its
    // earlier value when absent.
    this.charge_crystal = data["crystal"].ToInt();
    this.red_ether = data["red_ether"].ToInt();
    this.rupy = data["rupy"].ToInt();

    if (data.Keys.Contains("gacha_crystal"))
    {
      gacha_crystal = data["gacha_crystal"].ToInt();
    }
  }

  public List<string> SpecialProductIDList = new List<string>();

  public void ParseSpecialCrystal(JsonData responseData)
  {
    SpecialCrystalInfo = new List<SpecialCrystalInfo>();
    var data = responseData["data"];
    // On this early return, the offer list is empty rather than null, while SpecialProductIDList
    // keeps whatever an earlier call added.
    if( !data.Keys.Contains( "special_crystal_info" ) ) {
      return;
    }
    var infoList = data["special_crystal_info"];
    SpecialProductIDList.Clear();

    for( int i = 0 ; i < infoList.Count ; i++ ) {
      var json = infoList[i];
      if (json.Keys.Contains("product_id"))
      {
        SpecialProductIDList.Add(json["product_id"].ToString());
      }

      var info = new SpecialCrystalInfo( json, responseData );
      this.SpecialCrystalInfo.Add( info );
    }
  }
}
