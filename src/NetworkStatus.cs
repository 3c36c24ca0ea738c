using System;

/// <summary>
/// The connection state of one side of a realtime battle, as the keep-alive reports it. Each
/// report raises its event; the state only says whether the side counts as alive.
/// </summary>
public class NetworkStatus
{
    public enum State
    {
        Alive,
        Disconnect,
        OffLine,
        TimeOut,
    }

    public event Action OnAlive;
    public event Action OnDisconnect;
    public event Action OnOffLine;
    public event Action OnTimeOut;

    public State CurrentState { get; private set; }

    public bool IsAlive { get { return CurrentState == State.Alive; } }

    public NetworkStatus()
    {
        CurrentState = State.Alive;
    }

    public void ToKeepAlive()
    {
        CurrentState = State.Alive;
        OnAlive?.Invoke();
    }

    public void ToDisconnect()
    {
        CurrentState = State.Disconnect;
        OnDisconnect?.Invoke();
    }

    public void ToOffLine()
    {
        CurrentState = State.OffLine;
        OnOffLine?.Invoke();
    }

    public void ToTimeOut()
    {
        CurrentState = State.TimeOut;
        OnTimeOut?.Invoke();
    }
}
