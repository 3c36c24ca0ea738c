/*
 * Declares a three-stage link init enum, plus a size_t struct holding one uint.
 */
namespace FFmpeg.AutoGen
{
    public enum init_state
    {
        AVLINK_UNINIT = 0,
        AVLINK_STARTINIT = 1,
        AVLINK_INIT = 2,
    }

    public struct size_t
    {
        public uint value;
    }
}
