/*
 * Builds text lookup keys for a chaos deck's name and descriptions by zero-padding the id to four
 * digits, so 7 gives Chaos_DeckName_0007.
 */
namespace Wizard
{

    public static class ChaosUtil
    {
        public static string GetDeckName(int chaosId)
        {
            return SystemText.Get($"Chaos_DeckName_{chaosId:0000}");
        }

        public static string GetDeckDesc(int chaosId)
        {
            return SystemText.Get($"Chaos_DeckDesc_{chaosId:0000}");
        }

        public static string GetRoomDeckDesc(int chaosId)
        {
            return SystemText.Get($"Chaos_RoomDeckDesc_{chaosId:0000}");
        }
    }
}
