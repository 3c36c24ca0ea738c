/*
 * Component whose completion flag is set to true, once, by Finished.
 */
using UnityEngine;

public class StoryReportEndAgent : MonoBehaviour
{
    public bool IsEnd { get; private set; }

    public void Finished()
    {
        IsEnd = true;
    }
}
