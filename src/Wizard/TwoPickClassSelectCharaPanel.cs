/*
 * Fills the character panel for the two-pick class selection in its chaos variant. Start hides the
 * chaos section. SetChaosCharaPanel then hides the default class and character labels, shows the
 * chaos section, and fills it with the character texture, class-colored labels, the deck name and
 * one icon for each source class.
 */
using Cute;
using UnityEngine;

namespace Wizard
{
  public class TwoPickClassSelectCharaPanel : MonoBehaviour
  {
    [SerializeField]
    UITexture _charaTexture = default;
    [SerializeField]
    UISprite _defaultClassIconSprite = default;
    [SerializeField]
    UILabel _defaultClassNameLabel = default;
    [SerializeField]
    UILabel _defaultCharaNameLabel = default;

    [SerializeField]
    GameObject _chaosRoot = default;
    [SerializeField]
    UISprite _chaosCharaClassIconSprite = default;
    [SerializeField]
    UILabel _chaosCharaNameLabel = default;
    [SerializeField]
    UILabel _chaosDeckNameLabel = default;
    [SerializeField]
    UIGrid _chaosClassIconGrid = default;
    [SerializeField]
    UISprite _chaosClassIconSprite = default;

    private void Start()
    {
      _chaosRoot.SetActive(false);
    }

    public void SetChaosCharaPanel(Texture tex, int chaosId, int classId, string charaName, int[] sourceClassIds)
    {
      _chaosRoot.SetActive(true);
      _defaultClassIconSprite.gameObject.SetActive(false);
      _defaultClassNameLabel.gameObject.SetActive(false);
      _defaultCharaNameLabel.gameObject.SetActive(false);

      _charaTexture.mainTexture = tex;
      // Clearing the material lets the texture be drawn without a previously assigned material.
      _charaTexture.material = null;

      var classType = (CardBasePrm.ClanType)classId;
      _chaosCharaClassIconSprite.spriteName = ClassCharaPrm.GetIconSpriteName(classType);
      _chaosCharaNameLabel.text = charaName;
      ClassCharaPrm.SetClassLabelSetting(_chaosCharaNameLabel, classType);

      _chaosDeckNameLabel.text = ChaosUtil.GetDeckName(chaosId);
      ClassCharaPrm.SetClassLabelSetting(_chaosDeckNameLabel, classType);

      // The template sprite shows the first source class, so sourceClassIds needs at least one
      // element. Each further id gets a clone of the template under the grid.
      _chaosClassIconSprite.spriteName = ClassCharaPrm.GetIconSpriteName((CardBasePrm.ClanType)sourceClassIds[0]);
      for (var i = 1; i < sourceClassIds.Length; i++)
      {
        var go = NGUITools.AddChild(_chaosClassIconGrid.gameObject, _chaosClassIconSprite.gameObject);
        var sp = go.GetComponent<UISprite>();
        sp.spriteName = ClassCharaPrm.GetIconSpriteName((CardBasePrm.ClanType)sourceClassIds[i]);
      }
      // Reposition lays out the cloned icons in the grid next to the template.
      _chaosClassIconGrid.Reposition();
    }
  }
}
