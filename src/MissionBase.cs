/*
 * Holds the scroll view and template row objects for a mission list.
 */
using UnityEngine;

public class MissionBase : MonoBehaviour {
    [SerializeField]
    public UIScrollView MissionScrollView;     
    [SerializeField]
    public NguiObjs ListItemObjs;
}
