using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The log at the side of the field that tells what a card's skill does as it happens: one entry
/// per card, stacked from the top.
/// </summary>
public class SideLogControl : MonoBehaviour
{
    /// <summary>Height of one entry.</summary>
    public const float ITEM_HEIGHT = 60f;

    [SerializeField] private GameObject _itemTemplate;

    private readonly List<KeyValuePair<BattleCardBase, GameObject>> _items = new List<KeyValuePair<BattleCardBase, GameObject>>();

    /// <summary>
    /// Shows the card's entry with the text. No text, no entry: then it answers false, and the
    /// caller need not wait to take the entry down.
    /// </summary>
    public bool ShowLog(BattleCardBase card, SkillBase skill, string skillDescription, bool isEvol, bool isInstant)
    {
        if (string.IsNullOrEmpty(skillDescription))
        {
            return false;
        }
        var item = FindItem(card);
        if (item == null)
        {
            item = _itemTemplate != null ? Instantiate(_itemTemplate, transform) : new GameObject("SideLog");
            _items.Add(new KeyValuePair<BattleCardBase, GameObject>(card, item));
        }
        var label = item.GetComponentInChildren<UILabel>();
        if (label != null)
        {
            label.text = skillDescription;
        }
        item.SetActive(true);
        Arrange();
        return true;
    }

    public void HideLog(BattleCardBase card, bool isTransformSelect)
    {
        var item = FindItem(card);
        if (item != null)
        {
            item.SetActive(false);
        }
    }

    public void RemoveLog(BattleCardBase card, bool isTransformSelect)
    {
        int index = _items.FindIndex(p => p.Key == card);
        if (index < 0)
        {
            return;
        }
        Destroy(_items[index].Value);
        _items.RemoveAt(index);
        Arrange();
    }

    public void RemoveAllLog()
    {
        foreach (var item in _items)
        {
            Destroy(item.Value);
        }
        _items.Clear();
    }

    private GameObject FindItem(BattleCardBase card)
    {
        int index = _items.FindIndex(p => p.Key == card);
        return index < 0 ? null : _items[index].Value;
    }

    private void Arrange()
    {
        for (int i = 0; i < _items.Count; i++)
        {
            _items[i].Value.transform.localPosition = new Vector3(0f, -ITEM_HEIGHT * i, 0f);
        }
    }
}
