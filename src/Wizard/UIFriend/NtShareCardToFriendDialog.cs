/*
 * Dialog for sharing a message with a friend: it fills the friend's data from the base class,
 * shows the friend's name and keeps a notice visible while the input box is empty.
 */
namespace Wizard.UIFriend
{
  using System.Collections.Generic;
  using UnityEngine;

  public class NtShareCardToFriendDialog : FriendDataBase
  {
    [SerializeField]
    private UIInput inpInput;
    [SerializeField]
    private UILabel lblNoTextNotice;

    public void SetPlayerData(List<string> in_LoadList, Friend.PlayerData in_PlayerData)
    {
      base.SetPlayerData(in_PlayerData, in_LoadList);

      // The notice is updated only on input changes, so it keeps its scene state until the first
      // change; each call adds another handler.
      inpInput.onChange.Add(new EventDelegate(OnInputChange));
      FriendName.text = in_PlayerData.Name;
    }

    public string GetInputString()
    {
      // Returns the raw text, which may be empty.
      return inpInput.value;
    }

    private void CheckInputStatus()
    {
      if (string.IsNullOrEmpty(inpInput.value))
      {
        MonoUtils.SetActive(lblNoTextNotice, true);
      }
      else
      {
        MonoUtils.SetActive(lblNoTextNotice, false);
      }
    }

    private void OnInputChange()
    {
      CheckInputStatus();
    }
  }
}
