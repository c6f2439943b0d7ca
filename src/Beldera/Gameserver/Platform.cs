namespace Beldera.Gameserver
{
	/// <summary>
	/// The sign-in platforms a player can link to the game server account. NoPlatform is the
	/// device id login.
	/// </summary>
	public enum Platform
	{
		GameService,
		Facebook,
		NoPlatform
	}

	/// <summary>
	/// The state of the connection to the game server, as the connection check found it.
	/// </summary>
	public enum Status
	{
		Disconnected,
		Connected
	}

	public static class StringExtensions
	{
		/// <summary>
		/// ToString that gives null for a null value instead of throwing.
		/// </summary>
		public static string ToStringNullOk(this object value)
		{
			return value == null ? null : value.ToString();
		}
	}
}
