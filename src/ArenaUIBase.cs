/*
 * Fixed entry offsets for the leader, battle button and window on arena screens.
 */
using UnityEngine;
using Cute;
using static Cute.Toolbox;
using Cute.UI;
using Wizard;
using Wizard.Scripts.Network.Data.TableData;
using Wizard.Scripts.Network.Data.TableData.Arena;

public class ArenaUIBase : UIBase {
	public readonly Vector3 LEADER_ENTRY_POSITION      = Vector3.right * 1500f;
	public readonly Vector3 BATTLE_BUTTON_ENTRY_POSITION = Vector3.right * 500f;
	public readonly Vector3 WINDOW_ENTRY_POSITION      = Vector3.left * 900f;
}
