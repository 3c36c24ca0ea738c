/*
 * Runs the OnClose callback, if one is set, when Unity destroys the component; Close does nothing
 * here.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

using Cute;

namespace Wizard.Battle.View
{
public class NonDialogPopup : MonoBehaviour
{
	public System.Action OnClose;

	public virtual void Close()
	{
	}

	void OnDestroy()
	{
		if (OnClose != null)
			OnClose();
	}
}
}
