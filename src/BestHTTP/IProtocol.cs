/*
 * Something that exposes an IsClosed flag and processes its pending events when HandleEvents is
 * called.
 */
namespace BestHTTP
{
	public interface IProtocol
	{
		bool IsClosed
		{
			get;
		}

		void HandleEvents();
	}
}
