/*
 * Holds the widgets and the working background and music ids for one background slot; bgId 0 means
 * the slot is empty.
 */
using UnityEngine;

public class NtBgChangeItem : MonoBehaviour
{
	public GameObject addButton;

	public GameObject root;

	public UILabel title;

	public UITexture texture;

	public GameObject changeBgBtn;

	public GameObject releaseBgBtn;

	public GameObject changeBgmBtn;

	public UILabel bgmName;

	public int bgId;

	public int bgmId;
}
