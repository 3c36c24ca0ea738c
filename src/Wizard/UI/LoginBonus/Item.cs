/*
 * Drives one reward cell of the login bonus screen. Awake hides the obtained and next labels, sets
 * their texts and records the inspector colours of the image and count. Initialize then sets the
 * reward, its texture and count and resets both flags. SetObtain and SetNext only redraw when the
 * flag really changes, so the cell's look follows its last call.
 */
using UnityEngine;
using Wizard;
using Wizard.Scripts.Network.Data.TaskData.Arena;

namespace Wizard.UI.LoginBonus
{
  public class Item : MonoBehaviour
  {
    /// <summary>
    /// 報酬データ.
    /// </summary>
    public Reward Reward { get; private set; }

    //--------------------------------------------------
    // プライベート:
    //--------------------------------------------------

    #region NGUI:

    // アイテム画像.
    [SerializeField]
    private UITexture _texture = null;

    // アイテム個数.
    [SerializeField]
    private UILabel _label_count = null;

    // 受取済み表示.
    [SerializeField]
    private UILabel _label_obtained = null;

    // 次回受取表示.
    [SerializeField]
    private UILabel _label_next = null;

    /// <summary>
    /// Tint put on the item image while the cell shows as obtained; SetObtain swaps it with the
    /// colour recorded in Awake.
    /// </summary>
    [SerializeField]
    private UnityEngine.Color _color_textureOnObtained = UnityEngine.Color.white;

    /// <summary>
    /// Tint put on the count label while obtained, swapped back to the colour recorded in Awake.
    /// </summary>
    [SerializeField]
    private UnityEngine.Color _color_countOnObtained = UnityEngine.Color.white;

    #endregion // NGUI.

    // 受取済みかどうか.
    private bool _isObtained = false;

    // 次回受取対象かどうか.
    private bool _isNext = false;

    private UnityEngine.Color _color_texture = UnityEngine.Color.white;

    private UnityEngine.Color _color_count = UnityEngine.Color.white;

    /// <summary>
    /// Must run before SetObtain, because the recorded colours are what SetObtain(false) restores.
    /// </summary>
    private void Awake()
    {
      var systemText = Data.SystemText;

      _label_obtained.gameObject.SetActive(false);
      _label_obtained.text = systemText.Get("LoginBonus_0001");
      
      _label_next.gameObject.SetActive(false);
      _label_next.text = systemText.Get("LoginBonus_0004");

      // Read from the prefab here, so changing the inspector colour of the image or count also
      // changes the unobtained look.
      _color_texture = _texture.color;
      _color_count = _label_count.color;
    }

    // 初期化.
    public void Initialize(Reward reward, Texture texture, bool isObtained)
    {
      Reward = reward;

      _texture.mainTexture = texture;
      _label_count.text = reward.num.ToString();

      // A new cell starts with _isObtained false, so SetObtain(false) returns at once and leaves
      // Awake's hidden label and recorded colours as they are.
      SetObtain(isObtained);
      SetNext(false);
    }

    /// <summary>
    /// 受取済み設定(UIのみの変更).
    /// </summary>
    public void SetObtain(bool isObtained)
    {
      // Repeated calls with the same value do nothing, which keeps the colours from being
      // rewritten each frame.
      if (_isObtained == isObtained) return;
      _isObtained = isObtained;

      _label_obtained.gameObject.SetActive(_isObtained);
      _texture.color = _isObtained ? _color_textureOnObtained : _color_texture;
      _label_count.color = _isObtained ? _color_countOnObtained : _color_count;
    }

    /// <summary>
    /// 次回受取設定(UIのみの変更).
    /// </summary>
    public void SetNext(bool isNext)
    {
      if (_isNext == isNext) return;
      _isNext = isNext;

      _label_next.gameObject.SetActive(isNext);
    }
  }
}
