/*
 * Holds the references for one colour choice: its normal and selected objects and its colour
 * sprite.
 */
using UnityEngine;
using DG.Tweening;

public class OCColorItem : UIBase
{
    public GameObject ObjNormal;
    public GameObject ObjSelected;

    public UISprite   SpColor;
}
