using System;

/// <summary>
/// Enter receives the previous state's string and Exit the next one's. The empty Unity callbacks
/// leave all per-frame work to Exec.
/// </summary>
public abstract class StateBase : UnityEngine.MonoBehaviour
{
    protected Action SubState_ = null;

    abstract public void Enter(string before);
    abstract public void Exec();
    abstract public void Exit(string next);

    void Awake()
    {
    }
    // Use this for initialization
    void Start()
    {
    }
    // Update is called once per frame
    void Update()
    {

    }
}
