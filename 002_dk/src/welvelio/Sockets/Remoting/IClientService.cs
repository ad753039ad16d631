using dk.welvelio.Sockets.Remoting.Tlgs;

namespace dk.welvelio.Sockets.Remoting
{
	/// <summary>
	/// Told of a client's life: made, connected, each telegram sent and received, disconnected and closed.
	/// </summary>
	public interface IClientService
	{
		void Created(BaseTlgClient client);
		void Connected(BaseTlgClient client);
		void TlgTransferred(BaseTlgClient client, Tlg tlg);
		void TlgReceived(BaseTlgClient client, Tlg tlg);
		void Disconnected(BaseTlgClient client);
		void Closed(BaseTlgClient client);
	}
}
