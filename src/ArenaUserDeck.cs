/*
 * Server record of a user's arena deck, holding mode, class, card ids, completion flag and
 * timestamps, carried with the standard response header.
 */
using Wizard;

public class ArenaUserDeck : HeaderData
{
    public int mode;
    public int class_chara_id;
    public int[] card_id_array;
    public int is_complete_deck;
    public int opponent_viewer_id;
    public string create_time;
    public string update_time;
    public string delete_time;
    public string affected_rows;
}
