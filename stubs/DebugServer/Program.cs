// Small working replacement of the testers' debug server (the start: 127.0.0.1, port from the argument or 8765).
using System;
using System.IO;

namespace DebugServer
{
    /// <summary>dotnet run --project stubs/DebugServer [-- PORT]: serves on http://127.0.0.1:PORT (8765) until stopped.</summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            string port = args.Length > 0 ? args[0] : "8765";
            new Server(Path.Combine(AppContext.BaseDirectory, "DebugServer.json")).Run("http://127.0.0.1:" + port);
        }
    }
}
