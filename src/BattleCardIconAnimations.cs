using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard.Battle.View.Vfx;

/// <summary>
/// The small icons on a card that tell what its skills give it (bane, drain, ...). With more than
/// one, they take turns, each shown for a while.
/// </summary>
public class BattleCardIconAnimations : MonoBehaviour
{
    /// <summary>Seconds each icon stays before the next one shows.</summary>
    public const float ICON_SHOW_TIME = 1.5f;

    /// <summary>The icon each kind of skill puts on its card.</summary>
    private static readonly Dictionary<System.Type, KeyValuePair<string, string>> SKILL_ICONS = new Dictionary<System.Type, KeyValuePair<string, string>>
    {
        { typeof(Skill_killer), new KeyValuePair<string, string>("killer", "battle_notice_status_01") },
        { typeof(Skill_drain), new KeyValuePair<string, string>("drain", "battle_notice_status_07") },
    };

    private readonly List<string> _iconTypes = new List<string>();
    private readonly Dictionary<string, GameObject> _icons = new Dictionary<string, GameObject>();
    private BattleCardBase _card;
    private bool _isShow = true;
    private int _current;
    private float _time;

    /// <summary>Sets the icons for the skills the card has.</summary>
    public VfxBase Initialize(BattleCardBase card, SkillCollectionBase skills)
    {
        _card = card;
        if (skills != null)
        {
            foreach (var skill in skills)
            {
                KeyValuePair<string, string> icon;
                if (SKILL_ICONS.TryGetValue(skill.GetType(), out icon))
                {
                    AddSkillIcon(icon.Key, icon.Value);
                }
            }
        }
        return NullVfx.GetInstance();
    }

    public void AddSkillIcon(string iconType, string iconFileName)
    {
        if (_icons.ContainsKey(iconType))
        {
            return;
        }
        var icon = new GameObject(iconType);
        icon.transform.SetParent(transform, false);
        var sprite = icon.AddComponent<UISprite>();
        sprite.spriteName = iconFileName;
        _icons[iconType] = icon;
        _iconTypes.Add(iconType);
        Refresh();
    }

    public void DeleteSkillIcon(string iconType)
    {
        GameObject icon;
        if (!_icons.TryGetValue(iconType, out icon))
        {
            return;
        }
        Destroy(icon);
        _icons.Remove(iconType);
        _iconTypes.Remove(iconType);
        _current = 0;
        Refresh();
    }

    /// <summary>Takes off the icons whose skills the card no longer has, as after a return to hand.</summary>
    public void DeleteUnneededSkillIcons()
    {
        var needed = new HashSet<string>();
        if (_card != null && _card.Skills != null)
        {
            foreach (var skill in _card.Skills)
            {
                KeyValuePair<string, string> icon;
                if (SKILL_ICONS.TryGetValue(skill.GetType(), out icon))
                {
                    needed.Add(icon.Key);
                }
            }
        }
        foreach (var iconType in _iconTypes.Where(t => !needed.Contains(t)).ToList())
        {
            DeleteSkillIcon(iconType);
        }
    }

    public VfxBase UpdateLabelNumber()
    {
        return InstantVfx.Create(Refresh);
    }

    public VfxBase ShowIcon()
    {
        return InstantVfx.Create(() =>
        {
            _isShow = true;
            Refresh();
        });
    }

    public VfxBase HideIcon()
    {
        return InstantVfx.Create(() =>
        {
            _isShow = false;
            Refresh();
        });
    }

    private void Update()
    {
        if (!_isShow || _iconTypes.Count <= 1)
        {
            return;
        }
        _time += Time.deltaTime;
        if (_time >= ICON_SHOW_TIME)
        {
            _time = 0f;
            _current = (_current + 1) % _iconTypes.Count;
            Refresh();
        }
    }

    /// <summary>Shows the current icon only.</summary>
    private void Refresh()
    {
        for (int i = 0; i < _iconTypes.Count; i++)
        {
            _icons[_iconTypes[i]].SetActive(_isShow && i == _current);
        }
    }
}
