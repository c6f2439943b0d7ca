/*
 * Holds the debug server base url that every Debugger request starts with.
 */
namespace Beldera.Gameserver.Debugger {

	public class DebuggerSettings : SingletonScriptable<DebuggerSettings> {
		public string serverAddress;
	}
}
