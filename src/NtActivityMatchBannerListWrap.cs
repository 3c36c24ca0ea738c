/// <summary>
/// The banners of the activity matches.
/// </summary>
public class NtActivityMatchBannerListWrap
{
    /// <summary>
    /// One banner: its image, what a tap does (Click, Status, Status2), its message and, for a
    /// countdown message, the seconds left (MessageStatus) counted from RemainTime
    /// (realtimeSinceStartup when they were read).
    /// </summary>
    public class BannerInfo
    {
        public int Id;
        public string ImageName;
        public string Click;
        public string Status;
        public string Status2;
        public string Message;
        public string MessageStatus;
        public float RemainTime;
    }
}
