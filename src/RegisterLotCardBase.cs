using System.Collections.Generic;

/// <summary>An action whose cards were drawn by lot (chosen at random) on the sending side.</summary>
public abstract class RegisterLotCardBase : RegisterActionBase
{
    /// <summary>Whether the lot drew the card of this index.</summary>
    public bool IsLotIndex(int index)
    {
        return IndexList != null && IndexList.Contains(index);
    }

    public override bool IsUseLotCard(RegisterLotCardBase lot)
    {
        return lot == this;
    }
}
