/// <summary>
/// Exposes a ResultAnimationAgent and a Destroy call for a result animation.
/// </summary>
public interface IResultAnimationHandler
{
	void Destroy();

	ResultAnimationAgent m_resultAnimationAgent { get; }
}
