using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The actions this side registered since the last send (card plays, parameter changes and the
/// rest of RegisterActionBase); the sender turns them into one PlayActions message.
/// </summary>
public class RegisterActionManager
{
    /// <summary>The key of an action's kind in its send data.</summary>
    public const string ORDER_KEY = "order";

    private readonly BattleManagerBase _battleMgr;
    private readonly List<RegisterActionBase> _actions = new List<RegisterActionBase>();

    public RegisterActionManager(BattleManagerBase battleMgr)
    {
        _battleMgr = battleMgr;
    }

    public int Count
    {
        get { return _actions.Count; }
    }

    public IList<RegisterActionBase> Actions
    {
        get { return _actions.AsReadOnly(); }
    }

    public void Add(RegisterActionBase action)
    {
        if (action != null)
        {
            _actions.Add(action);
        }
    }

    public void Remove(RegisterActionBase action)
    {
        _actions.Remove(action);
    }

    public void Clear()
    {
        _actions.Clear();
    }

    /// <summary>Each action's send data, with its kind under "order", in the order registered.</summary>
    public List<object> MakeSendDataList()
    {
        return _actions.Select(a =>
        {
            Dictionary<string, object> data = a.MakeSendData() ?? new Dictionary<string, object>();
            data[ORDER_KEY] = a.GetUriMsg();
            return (object)data;
        }).ToList();
    }
}
