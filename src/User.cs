/*
 * Adds two settable connection times, a DateTime and a float, to the header fields.
 */
using System;

public class User : HeaderData
{
  public DateTime ConnectTimeForMasterReset
  {
    get;
    set;
  }

  public float ConnectSinceStartUp { get ; set ; }
}
