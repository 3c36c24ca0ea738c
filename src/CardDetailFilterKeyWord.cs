/*
 * Wraps one toggle and its label as a filter keyword. It plays a check or cancel sound when the
 * value really changes and forwards every toggle change to OnValueChange.
 */
using UnityEngine;

public class CardDetailFilterKeyWord : MonoBehaviour
{
    [SerializeField]
    private UIToggle _toggle;
    [SerializeField]
    private UILabel _label;
    /// <summary>
    /// Holds the last value that a sound was played for; Reset and SetChecked set it before the
    /// toggle, so changes made in code play no sound.
    /// </summary>
    private bool _checkedCache;

    public bool IsEnableKeyWord
    {
        get
        {
            return this._toggle.value;
        }
    }

    public string KeyWord { get; private set; }

    public System.Action OnValueChange { get; set; }

    private void Start()
    {
    }

    public void Reset()
    {
        _checkedCache = false;
        _toggle.value = false;
    }
    public void SetChecked()
    {
        _checkedCache = true;
        _toggle.value = true;
    }
    public void Initialize(string keyword)
    {
        EventDelegate.Add(this._toggle.onChange, delegate ()
        {
            if (this._toggle.value != this._checkedCache)
            {
                this._checkedCache = this._toggle.value;
                GameMgr.GetIns().GetSoundMgr().PlaySe((!this._toggle.value) ? Se.TYPE.SYS_SELECT_CANCEL : Se.TYPE.SYS_SELECT_CONDITION);
            }


            // Raised even when no sound plays, so the dialog also hears value changes made in
            // code.
            Cute.EventExtension.Call(OnValueChange);
        });
        this._label.text = keyword;
        this.KeyWord = keyword;
    }
}
