/// <summary>
/// Receives a game event object of any type derived from EventDefine.
/// </summary>
public interface IEventListener
{
	void OnGameEvent<T>(T eventObject) where T : EventDefine;
}
