/// <summary>
/// The half values use integer division: 960 / 2 = 480 and 640 / 2 = 320.
/// </summary>
public class CuteDefine
{
    /// <summary>FPS制御のデフォルト値</summary>
    public const int MAX_FRAME_RATE = 60;

    /// <summary>Screen Width</summary>
    public const int BASE_SCREEN_WIDTH = 960;
    /// <summary>Screen Width の半分</summary>
    public const int BASE_SCREEN_WIDTH_HALP = 960 / 2;

    /// <summary>Screen Height</summary>
    public const int BASE_SCREEN_HEIGHT = 640;
    /// <summary>Screen Height の半分</summary>
    public const int BASE_SCREEN_HEIGHT_HALP = 640 / 2;
}
