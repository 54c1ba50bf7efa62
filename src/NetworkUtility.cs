/*
 * Builds a server base address from a host string and an optional port, with a trailing slash
 * added when the host lacks one. The pieces are joined by MELNERIO.Util.StringFormat.
 */
using System.Runtime.InteropServices;
using System.Text;
using System.Net.Sockets;

public static class NetworkUtility
{
	[DllImport("__Internal")]
	private static extern int _ResolveIPv4Address(string ipv4, StringBuilder buffer, int bufferSize);
	
	public static string ResolveIPv4Address(string ipv4, string port)
	{
		string resolvedValue = string.Empty;
		
		var slash = ( ipv4.EndsWith("/") ) ? string.Empty : "/";

		// A null or empty port leaves out the ":port" part.
		if ( !string.IsNullOrEmpty(port) )
		{
			resolvedValue = MELNERIO.Util.StringFormat(ipv4 ,":" ,port , slash);
		}
		else
		{
			resolvedValue = MELNERIO.Util.StringFormat(ipv4 , slash);
		}
		
		return resolvedValue;
	}
}
