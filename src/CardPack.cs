/*
 * Plain card record holding card, base card and rarity ids plus text timestamps, with SleeveId
 * starting at a fixed default.
 */
using Extensions;

public class CardPack : HeaderData
{
  public int card_id;
  public int base_card_id;
  public int rarity;
  public int SleeveId
  {
    get;
    set;
  } = 3000011;
  public bool IsSpecialCard
  {
    get;
    set;
  }
  public string create_time;
  public string update_time;
  public string delete_time;
  public string affected_rows;
};
