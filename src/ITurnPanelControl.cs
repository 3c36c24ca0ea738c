/*
 * Contract for a turn panel: Initialize takes two evo flags that both default to true, StartUI
 * runs per turn, LoadResource returns its Vfx, and HideTurnPanel hides it.
 */
using UnityEngine;
using Wizard.Battle.View.Vfx;

public interface ITurnPanelControl
{
	void Initialize(bool isEvoEnableP = true, bool isEvoEnableE = true);

	void StartUI(int turn, int evo, bool isP);

	VfxBase LoadResource();

	GameObject GameObject
	{
		get;
	}

	void HideTurnPanel();

	bool isEvoEnableP
	{
		get;
		set;
	}

	bool isEvoEnableE
	{
		get;
		set;
	}
}
