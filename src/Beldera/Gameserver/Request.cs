namespace Beldera.Gameserver
{
	/// <summary>
	/// A request of the former custom game server, waiting in Connection's queue.
	/// </summary>
	public interface IRequest
	{
	}

	/// <summary>
	/// The progress of the connection's current transfer.
	/// </summary>
	public class Progress
	{
	}
}
