/*
 * Groups the keyword toggles of one filter category under a caption and a grid, and keeps the list
 * that the dialog later scans to reset toggles or to collect the checked keywords.
 */
using System.Collections.Generic;
using UnityEngine;

public class CardDetailFilterCategory : MonoBehaviour
{
    [SerializeField]
    private UILabel _categoryName;
    [SerializeField]
    private UIGrid _grid;

    public List<CardDetailFilterKeyWord> AllKeyWord { get; private set; }

    private void Awake()
    {
        this.AllKeyWord = new List<CardDetailFilterKeyWord>();
    }

    public void Initialize(string name)
    {
        this._categoryName.text = name;
    }

    public void Reset()
    {
        foreach (CardDetailFilterKeyWord keyword in this.AllKeyWord)
        {
            keyword.Reset();
        }
    }

    public void AddChild(CardDetailFilterKeyWord keyword)
    {
        // Parenting under the grid and restoring unit scale lets Reposition lay out the new toggle
        // beside its siblings.
        keyword.transform.parent = this._grid.transform;
        keyword.transform.localScale = UnityEngine.Vector3.one;
        this._grid.Reposition();

        this.AllKeyWord.Add(keyword);
    }
}
