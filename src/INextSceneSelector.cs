/*
 * Declares Setup, taking a win flag and a GameObject, and a Show call.
 */
using UnityEngine;

public interface INextSceneSelector
{
	void Setup(bool isWin, GameObject gameObject);

	void Show();
}
