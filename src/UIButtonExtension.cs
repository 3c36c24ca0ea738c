/*
 * Copies one UIButton's settings onto another: the tween target, the hover, pressed and disabled
 * colours, the duration, the drag highlight, the state sprites of both sprite kinds, pixel
 * snapping and the click handlers. Other fields of the destination are left unchanged.
 */
using UnityEngine;

public static class UIButtonExtension
{
    public static void CopyButtonParameters(this UIButton dst, UIButton src)
    {
        dst.tweenTarget = src.tweenTarget;
        dst.hover = src.hover;
        dst.pressed = src.pressed;
        dst.disabledColor = src.disabledColor;
        dst.duration = src.duration;
        dst.dragHighlight = src.dragHighlight;
        dst.hoverSprite = src.hoverSprite;
        dst.pressedSprite = src.pressedSprite;
        dst.disabledSprite = src.disabledSprite;
        dst.hoverSprite2D = src.hoverSprite2D;
        dst.pressedSprite2D = src.pressedSprite2D;
        dst.disabledSprite2D = src.disabledSprite2D;
        dst.pixelSnap = src.pixelSnap;
        dst.onClick = src.onClick;
    }
}
