/*
 * Adds nothing to MatchFinishBase, so room match results use only the base fields.
 */
using LitJson;

public class RoomMatchFinishDetail : MatchFinishBase
{
}
