/*
 * Component with a completion flag that only Finished can set, to true.
 */
using UnityEngine;

public class QuestReportEndAgent : MonoBehaviour
{
	public bool IsEnd { get; private set; }
	
	public void Finished () {
		IsEnd = true;
	}
}
