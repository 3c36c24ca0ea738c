/*
 * List item adding two labels that the parent list swaps by selection.
 */
using UnityEngine;
using RaceDomainObject;

public class FilteringNtBgmSeletionItem : Wizard.FilteringImageSelectionItem {
	
	// 未選択のBGM用ラベル.
	public GameObject btnLabel;
	// 選択中のBGM用ラベル.
	public GameObject noBtnLabel;
	
}
