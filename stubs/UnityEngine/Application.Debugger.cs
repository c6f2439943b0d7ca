// Stand-in for the engine's Application.ExternalCall (a call into the web page hosting the player):
// there is no page here, so the call does nothing.
namespace UnityEngine
{
    public static partial class Application
    {
        public static void ExternalCall(string functionName, params object[] args) { }
    }
}
