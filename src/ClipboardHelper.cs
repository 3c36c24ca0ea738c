/*
 * Static property that reads and writes the system clipboard through Unity's GUIUtility copy
 * buffer.
 */
using UnityEngine;

public class ClipboardHelper
{
    public static string Clipboard
    {
        get
        {
            return GUIUtility.systemCopyBuffer;
        }
        set
        {
            GUIUtility.systemCopyBuffer = value;
        }
    }
}
