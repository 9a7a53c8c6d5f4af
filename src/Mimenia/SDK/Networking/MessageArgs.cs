using System.Collections.Generic;

namespace Mimenia.SDK.Networking
{
	/// <summary>
	/// Parameters of one request to the game's server, each under its StoreParamName.
	/// </summary>
	public class MessageArgs : Dictionary<StoreParamName, string>
	{
	}
}
