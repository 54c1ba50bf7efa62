using System.Collections.Generic;

namespace MELNERIO.HTTP
{
	// The handlers name this namespace in a using directive; the protocol classes themselves are
	// reached as MELNERIO.HTTPRequest and (from the global namespace) HTTPResponse.
}

namespace MELNERIO
{
	/// <summary>
	/// One request to a server: Type is the request's name (the last part of its URL) and Params
	/// the values encoded into its JSON body.
	/// </summary>
	public class HTTPRequest
	{
		public HTTPRequest(string type)
		{
			Type = type;
			Params = new Dictionary<string, object>();
		}

		public string Type { get; private set; }

		public Dictionary<string, object> Params { get; private set; }

		public void EncodeBool(string key, bool value)
		{
			Params[key] = value;
		}

		public void EncodeInt(string key, int value)
		{
			Params[key] = value;
		}

		public void EncodeInt64(string key, long value)
		{
			Params[key] = value;
		}

		public void EncodeUInt64(string key, ulong value)
		{
			Params[key] = value;
		}

		public void EncodeStr(string key, string value)
		{
			Params[key] = value;
		}

		/// <summary>
		/// Copies the list, so later changes to the caller's list do not change this request.
		/// </summary>
		public void EncodeList<T>(string key, IList<T> value)
		{
			Params[key] = new List<T>(value);
		}
	}
}
