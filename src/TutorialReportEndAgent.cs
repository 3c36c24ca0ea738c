/*
 * A MonoBehaviour holding a one-way end flag that Finished sets.
 */
using UnityEngine;

public class TutorialReportEndAgent : MonoBehaviour
{
    public bool IsEnd { get; private set; }

    public void Finished()
	{
		this.IsEnd = true;
	}
}
