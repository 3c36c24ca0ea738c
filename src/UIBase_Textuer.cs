/*
 * Holds a UI texture reference and a texture name as inspector fields.
 */
using UnityEngine;

public class UIBase_Textuer : MonoBehaviour
{
    public UITexture texObj;

    public string TextuerName = "";
}
