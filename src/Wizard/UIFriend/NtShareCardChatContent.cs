/*
 * Shows one deck shared in friend chat. IniteByData fills the class icon, name, card counts by
 * type and cost curve from the decoded deck, and wires the view and use buttons. View builds a
 * deck just for display and opens it through the mail view set by SetFriendView, which must be set
 * first. Use sends foil-preferred true and shows a dialog with a foil toggle. When that dialog
 * starts closing, ChangeViewFromDeckCode copies the deck into the first empty deck of its format
 * and opens deck edit.
 */
using Cute;
using UnityEngine;
using Wizard;
using Wizard.DeckCardEdit;

namespace Wizard.UIFriend
{
  using System.Linq;
  using UnitySharedCode.Exceptions;

  public class NtShareCardChatContent : MonoBehaviour
  {
    [SerializeField] UISprite _spriteClassIcon;
    [SerializeField] UILabel _deckNameLabel;
    [SerializeField] UILabel _currentCardNumLabel;
    [SerializeField] UILabel _maxCardNumLabel;
    [SerializeField] UILabel _deckFollowerNumLabel;
    [SerializeField] UILabel _deckSpellNumLabel;
    [SerializeField] UILabel _deckAmuletNumLabel;
    [SerializeField] CostCurveUI CostCurve;
    [SerializeField] UIButton _viewBtn;
    [SerializeField] UIButton _useBtn;

    private string _deckName = "";
    private DeckBuilder.GetDeckDataFromCode _deckData;
    private int _deckFormat;
    private NtFriendMailView mailFriendInstance;

    private int _followerNum = 0;
    private int _spellNum = 0;
    private int _amuletNum = 0;

    public void IniteByData(int format, DeckBuilder.GetDeckDataFromCode data, string deckName)
    {
      _deckData = data;
      _deckName = deckName;
      _deckFormat = format;

      // The raw clan id is cast to ClanType to pick the class icon.
      int classInt = data.clan_id;

      _spriteClassIcon.spriteName = ClassCharaPrm.GetNtIconSpriteName((CardBasePrm.ClanType)classInt);
      _deckNameLabel.text = deckName;
      _currentCardNumLabel.text = data.card_ids.Length.ToString();
      _maxCardNumLabel.text = "/" + data.card_ids.Length.ToString();

      // Followers are NORMAL cards, amulets are FIELD or CHANT_FIELD, and every other type counts
      // as a spell; the counters start at zero once per object and this loop adds to them.
      foreach (int cardId in data.card_ids)
      {
        var carPrm = CardMaster.GetInstance(CardMaster.CardMasterId.Default).GetCardParameterFromId(cardId);

        if (carPrm.CharType == CardBasePrm.CharaType.NORMAL)
          _followerNum++;
        else if (carPrm.CharType == CardBasePrm.CharaType.FIELD || carPrm.CharType == CardBasePrm.CharaType.CHANT_FIELD)
          _amuletNum++;
        else
          _spellNum++;

        CostCurve.Add(cardId, false);
      }

      _deckFollowerNumLabel.text = "" + _followerNum;
      _deckSpellNumLabel.text = "" + _spellNum;
      _deckAmuletNumLabel.text = "" + _amuletNum;

      // Assigning onClick replaces any handler set by an earlier call.
      UIEventListener.Get(_viewBtn.gameObject).onClick = OnClickViewButton;
      UIEventListener.Get(_useBtn.gameObject).onClick = OnClickUseButton;
    }

    public void EnableUseBtn(bool isEnable)
    {
      _useBtn.isEnabled = isEnable;
    }

    public void SetFriendView(NtFriendMailView instance)
    {
      mailFriendInstance = instance;
    }

    public void OnClickViewButton(GameObject g)
    {
      // Format.Max and an Invalid attribute make a deck used only for viewing; it has an empty
      // name and a fixed sleeve id.
      DeckData data = new DeckData(Format.Max, DeckAttributeType.Invalid);

      data.SetDeckClassID(_deckData.clan_id);
      data.SetDeckName("");
      data.SetDeckSleeveID(3000011L);
      data.SetDeckIsComplete(true);
      data.SetCardIdList(_deckData.card_ids.ToList(), false);

      mailFriendInstance.ShowDeckViewerDialog(data, false);
    }

    /// <summary>
    /// Decks of the shared format are sorted by id and the first with no cards is taken; e.g. ids
    /// 3, 1, 2 with 1 and 3 empty gives 1.
    /// </summary>
    private void ChangeViewFromDeckCode()
    {
      DeckData buildingData = new DeckData((Format)_deckFormat, DeckAttributeType.Invalid);

      buildingData.SetDeckClassID(_deckData.clan_id);
      buildingData.SetDeckName("");
      buildingData.SetDeckSleeveID(3000011L);
      buildingData.SetDeckIsComplete(true);
      buildingData.SetCardIdList(_deckData.card_ids.ToList(), false);

      long currentDeckId = DeckCardEdit.DeckCardEditUI.CurrentDeckId;
      var deckListParamData = GameMgr.GetIns().GetDataMgr().CurrentDeckListParamData;
      var deckParamList = deckListParamData.GetDeckListByFormat(buildingData.Format);
      var emptyDeckList = deckParamList.OrderBy(a => a.GetDeckID()).ToList();
      var emptyDeck = emptyDeckList.Find(a => a.IsNoCard());

      var chatEmpty = Data.SystemText.Get("Nt_Friend_056");
      var chatNumExceeded = Data.SystemText.Get("Nt_Friend_055");

      // With no empty slot, only a notice dialog is shown and the view stays where it is.
      if (null == emptyDeck)
      {
        UIManager.GetInstance().CreateConfirmationDialog(
          chatEmpty,
          chatNumExceeded,
          null,
          "");
        return;
      }

      // Finds the custom deck entry for the chosen slot and passes it to deck edit with the built
      // cards and the shared name.
      var deckStyleData = deckListParamData.GetDeckByAttribute(DeckAttributeType.CustomDeck, emptyDeck.GetDeckID(), buildingData.Format);
      DeckCardEdit.DeckCardEditUI.SetBuildDeckEditParameter(buildingData, _deckName, deckStyleData);
      UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.DeckCardEdit);
    }

    public void OnClickUseButton(GameObject g)
    {
      // Foil preferred is sent as true before the dialog opens, and the toggle below then sends
      // each later change.
      DeckCardEdit.DeckCardEditUI.SendConfigUpdateFoilPreferred(true);
      GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_CANCEL);
      var d = UIManager.GetInstance().CreateDialogClose(false);

      // On a null dialog the creation is tried once more.
      if (d == null)
      {
        d = UIManager.GetInstance().CreateDialogClose(false);
      }

      d.SetTitleLabel(Data.SystemText.Get("Card_0142"));
      d.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
      // Runs as soon as closing starts, so the copy and the scene change happen whichever way the
      // dialog is closed.
      d.OnCloseStart = ChangeViewFromDeckCode;
      // A high depth keeps the dialog above the chat panels.
      d.SetPanelDepth(2000);

      var go = GameObject.Instantiate(Toolbox.ResourcesManager.LoadObject<GameObject>("UI/NtLabelToggleDialogPart"));
      var parts = go.GetComponent<NguiObjs>();

      // Without NguiObjs on the loaded part, the dialog still shows the object but with no texts
      // or toggle wiring.
      if (null != parts)
      {
        parts.labels[0].text = Data.SystemText.Get("Card_0115");
        parts.labels[1].text = Data.SystemText.Get("Card_0207");
        parts.toggles[0].value = Data.Load.data._userConfig.IsFoilPreferred;
        parts.toggles[0].onChange.Add(new EventDelegate(() =>
        {
          DeckCardEdit.DeckCardEditUI.SendConfigUpdateFoilPreferred(parts.toggles[0].value);
        }));
      }

      d.SetObj(go);
    }
  }
}
