/*
 * Unity component that holds the hand card's attack, life and cost icons and labels, assigned as
 * serialized fields. InitIconPos moves the three icons to the positions stored in ICON_LAYOUT for
 * the chosen layout.
 */
using UnityEngine;

namespace Wizard.Battle.View
{
  public class HandParameter : MonoBehaviour
  {
    [SerializeField] public GameObject _attackIcon;
    [SerializeField] public UILabel _attackLabel;
    [SerializeField] public GameObject _lifeIcon;
    [SerializeField] public UILabel _lifeLabel;
    [SerializeField] public GameObject _costIcon;
    [SerializeField] public UILabel _costLabel;
    [SerializeField] public UISprite _costSprite;


    public void InitIconPos(IconLayout layout) {
      // The enum value indexes ICON_LAYOUT, so Simple uses the first row and FixedUse uses the
      // second, which lowers attack and life and raises cost.
      _attackIcon.transform.localPosition = ICON_LAYOUT[(int)layout]._attackPos;
      _lifeIcon.transform.localPosition = ICON_LAYOUT[(int)layout]._lifePos;
      _costIcon.transform.localPosition = ICON_LAYOUT[(int)layout]._costPos;
    }

    // レイアウト情報
    private static readonly IconLayoutInfo[] ICON_LAYOUT = new IconLayoutInfo[] {
      new IconLayoutInfo(){_attackPos = new Vector3(0, 0, 0),         _lifePos = new Vector3(0, -45.73f, 0), _costPos = new Vector3(0, 0, 0)},
      new IconLayoutInfo(){_attackPos = new Vector3(0, -36f, 0),      _lifePos = new Vector3(0, -83.1f, 0),  _costPos = new Vector3(0, 6.3f, 0)},
    };

    // アイコンレイアウト種別
    public enum IconLayout {
      /// <summary>
      /// The order of these members must match the rows of ICON_LAYOUT.
      /// </summary>
      Simple,
      FixedUse,
    }

    // アイコンレイアウト情報構造体
    private struct IconLayoutInfo {
      public Vector3 _attackPos;
      public Vector3 _lifePos;
      public Vector3 _costPos;
    }
  }
}
