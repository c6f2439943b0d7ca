/*
 * Result fields of a server call: error text and code, response and token; Response adds log_type.
 */
using UnityEngine;

namespace Beldera.Gameserver.Model
{
	public abstract class IAPIResult
	{
		public string error;
		public int errorCode;
		public string response;
		public string token;
	}

	public class Response : IAPIResult
	{
		public string log_type;
	}
}
