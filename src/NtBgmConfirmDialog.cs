/*
 * Fills a music confirmation panel: the play button runs the given action, and the two labels show
 * the music name and its condition.
 */
using System;
using UnityEngine;

public class NtBgmConfirmDialog : MonoBehaviour
{
	[SerializeField] private GameObject playBtn;

	[SerializeField] private UILabel bgmNameLabel;

	[SerializeField] private UILabel conditionLabel;

	public void Init(Action playBgmAction, string bgm_name, string condition)
	{
		UIEventListener.Get(this.playBtn).onClick = delegate (GameObject g)
		{
			playBgmAction();
		};
		this.bgmNameLabel.text = bgm_name;
		this.conditionLabel.text = condition;
		// Atlases are attached after the labels are filled.
		UIManager.GetInstance().AttachAtlas(base.gameObject, true);
	}
}
