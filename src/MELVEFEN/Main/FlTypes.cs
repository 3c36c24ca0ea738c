/*
 * Declares the option sets of this rendering module: texture formats, blend and shader modes,
 * collision shapes, fill directions, material sharing, UI widget kinds, timing and animation
 * channels. Fifteen of the eighteen enums number their members from zero in steps of one.
 * FlColorAnimationFlags, FlTextMeshFlags and FlTransformAnimationFlags instead give every member
 * its own power-of-two bit, so several members can be packed into one int with bitwise OR and
 * tested with AND.
 */
namespace MELVEFEN.Main
{
    public enum FlAlphaTextureFormatTypes
    {
        Compress = 0,
        A8Bit = 1,
        None = 2,
    }

    public enum FlBlendModeTypes
    {
        Normal = 0,
        Add = 1,
        Sub = 2,
        Multiply = 3,
        HardLight = 4,
        Invert = 5,
    }

    public enum FlCollisionTypes
    {
        None = 0,
        Square = 1,
        Circle = 2,
        Square2D = 3,
        Circle2D = 4,
    }

    /// <summary>
    /// Ten bits: 1 to 16 cover Color and its R, G, B, A channels, 32 to 512 cover ColorOffset and
    /// its channels; ColorR | ColorA is 2 + 16 = 18.
    /// </summary>
    public enum FlColorAnimationFlags
    {
        Color = 1,
        ColorR = 2,
        ColorG = 4,
        ColorB = 8,
        ColorA = 16,
        ColorOffset = 32,
        ColorOffsetR = 64,
        ColorOffsetG = 128,
        ColorOffsetB = 256,
        ColorOffsetA = 512,
    }

    public enum FlColorTextureFormatTypes
    {
        Compress = 0,
        RGB16Bit = 1,
        RGB24Bit = 2,
        None = 3,
    }

    /// <summary>
    /// None takes 0, so the directions start at 1, while FlUIDirectionTypes numbers the same first
    /// four directions from 0.
    /// </summary>
    public enum FlFillType
    {
        None = 0,
        TopToButtom = 1,
        ButtomToTop = 2,
        LeftToRight = 3,
        RightToLeft = 4,
        CenterToSide = 5,
        CenterToVerticalSide = 6,
    }

    public enum FlMaterialTypes
    {
        GlobalShared = 0,
        LocalShared = 1,
        NotShared = 2,
    }

    public enum FlMotionActionTypes
    {
        Start = 0,
        Loop = 1,
        End = 2,
    }

    public enum FlObjectTypes
    {
        Motion = 0,
        Object = 1,
        Plane = 2,
        Text = 3,
        Mask = 4,
        Opaque = 5,
    }

    /// <summary>
    /// Values 0 to 5 match FlBlendModeTypes by name and number; Opaque, Mask and Grayscale are
    /// added as 6 to 8.
    /// </summary>
    public enum FlShaderTypes
    {
        Normal = 0,
        Add = 1,
        Sub = 2,
        Multiply = 3,
        HardLight = 4,
        Invert = 5,
        Opaque = 6,
        Mask = 7,
        Grayscale = 8,
    }

    /// <summary>
    /// Bits 1, 2 and 4; Shadow | Outline is 6, which is not FlTextMeshTypes.ShadowAndOutline,
    /// numbered 3 in that sequential enum.
    /// </summary>
    public enum FlTextMeshFlags
    {
        Normal = 1,
        Shadow = 2,
        Outline = 4,
    }

    public enum FlTextMeshTypes
    {
        Normal = 0,
        Shadow = 1,
        Outline = 2,
        ShadowAndOutline = 3,
    }

    /// <summary>
    /// Matches FlColorTextureFormatTypes for 0 to 2, but 3 is A8Bit here where the color enum has
    /// None, and the alpha enum's A8Bit is 1, so the three cannot be cast into one another by
    /// value.
    /// </summary>
    public enum FlTextureFormatTypes
    {
        Compress = 0,
        RGB16Bit = 1,
        RGB24Bit = 2,
        A8Bit = 3,
    }

    public enum FlTextureTypes
    {
        None = 0,
        ColorAndAlpha = 1,
        ColorOnly = 2,
    }

    public enum FlTimeModeTypes
    {
        None = 0,
        Normal = 1,
        Sync = 2,
    }

    /// <summary>
    /// Nineteen bits from 1 to 262144; each transform comes first as a whole, then its axes, and
    /// Shear has only X and Y; PositionX | RotateZ is 2 + 2048 = 2050.
    /// </summary>
    public enum FlTransformAnimationFlags
    {
        Position = 1,
        PositionX = 2,
        PositionY = 4,
        PositionZ = 8,
        PositionOffset = 16,
        PositionOffsetX = 32,
        PositionOffsetY = 64,
        PositionOffsetZ = 128,
        Rotate = 256,
        RotateX = 512,
        RotateY = 1024,
        RotateZ = 2048,
        Scale = 4096,
        ScaleX = 8192,
        ScaleY = 16384,
        ScaleZ = 32768,
        Shear = 65536,
        ShearX = 131072,
        ShearY = 262144,
    }

    public enum FlUITypes
    {
        None = 0,
        Button = 1,
        CheckButton = 2,
        ImageNumber = 3,
        ProgressBar = 4,
        ScrollBar = 5,
        SlideBar = 6,
        CheckButtonList = 7,
        TextScroll = 8,
        ScrollList = 9,
    }

    public enum FlUVValueTypes
    {
        Repeat = 0,
        Offset = 1,
        Animation = 2,
    }
}
