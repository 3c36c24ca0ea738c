/*
 * Exposes an inspector-set array of gimmick audio name strings.
 */
using UnityEngine;

public class AudioList : MonoBehaviour
{
	[SerializeField]
	public string[] GimicAudioList;
}
