// Stand-in for Mono.Android's Java.Net.InetAddress: the host's name lookup.
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace Java.Net
{
	public class InetAddress : Java.Lang.Object
	{
		readonly IPAddress address;

		InetAddress(IPAddress address) { this.address = address; }

		public static InetAddress GetByName(string host)
		{
			try
			{
				return new InetAddress(Dns.GetHostAddresses(host).First());
			}
			catch (SocketException e)
			{
				throw new UnknownHostException(host + ": " + e.Message);
			}
		}

		/// <summary>
		/// Omits the host name that Java's toString puts before the slash.
		/// </summary>
		public override string ToString() => "/" + address;
	}

	public class UnknownHostException : Java.Lang.Exception
	{
		public UnknownHostException(string message) : base(message) { }
	}
}
