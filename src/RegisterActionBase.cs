using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Something this side did that the opponent must be told of, registered until the next send:
/// whose it is (isSelf), the cards it names by index, and what it adds of its own.
/// </summary>
public abstract class RegisterActionBase
{
    /// <summary>Values of a side that an action may change.</summary>
    public enum ActionBaseParameter
    {
        life,
        pp,
        ep,
        cemetery,
        unionBurstCount,
        spellboost,
    }

    public const string KEY_IS_SELF = "isSelf";
    public const string KEY_INDEX_LIST = "idxList";

    /// <summary>Whether the action is of the sending side itself.</summary>
    public bool IsSelf { get; protected set; }
    /// <summary>The cards it names, by index; null when it names none.</summary>
    public List<int> IndexList { get; protected set; }

    public virtual Dictionary<string, object> MakeSendData()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data[KEY_IS_SELF] = IsSelf ? 1 : 0;
        if (IndexList != null)
        {
            data[KEY_INDEX_LIST] = IndexList.Cast<object>().ToList();
        }
        return data;
    }

    /// <summary>The action's kind, one of RegisterTool.OrderListParameter.</summary>
    public abstract string GetUriMsg();

    /// <summary>Whether the action names a card the given lot drew.</summary>
    public abstract bool IsUseLotCard(RegisterLotCardBase lot);

    protected static List<int> ToIndexList(IEnumerable<BattleCardBase> cards)
    {
        return cards == null ? new List<int>() : cards.Where(c => c != null).Select(c => c.Index).ToList();
    }
}
