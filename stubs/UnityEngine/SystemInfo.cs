// Stand-in for the engine's SystemInfo and Hash128. The device id is DEVICE_ID from the environment when set,
// else the one kept in the player's data folder ("device-1" for a new folder); it may be set (another device).
using System;
using System.IO;
using System.Globalization;

namespace UnityEngine
{
    public static class SystemInfo
    {
        static string deviceId, deviceIdFolder;

        public static string deviceUniqueIdentifier
        {
            get
            {
                if (deviceId == null || deviceIdFolder != Application.persistentDataPath)
                {
                    deviceIdFolder = Application.persistentDataPath;
                    string file = Path.Combine(deviceIdFolder, "device-id");
                    if (!File.Exists(file)) File.WriteAllText(file, Environment.GetEnvironmentVariable("DEVICE_ID") ?? "device-1");
                    deviceId = File.ReadAllText(file).Trim();
                }
                return deviceId;
            }
            set
            {
                deviceIdFolder = Application.persistentDataPath;
                File.WriteAllText(Path.Combine(deviceIdFolder, "device-id"), value);
                deviceId = value;
            }
        }

        public static string deviceName = Environment.MachineName;
        public static string deviceModel { get { return "Player " + Environment.MachineName; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
    }

    /// <summary>A 128-bit value; Parse reads its hex digits (up to 32, stopping at the first other character).</summary>
    public struct Hash128
    {
        readonly ulong u0, u1;
        Hash128(ulong u0, ulong u1) { this.u0 = u0; this.u1 = u1; }

        public static Hash128 Parse(string hashString)
        {
            string hex = "";
            foreach (char c in hashString ?? "")
            {
                if (!Uri.IsHexDigit(c) || hex.Length == 32) break;
                hex += c;
            }
            hex = hex.PadRight(32, '0');
            return new Hash128(ulong.Parse(hex.Substring(0, 16), NumberStyles.HexNumber), ulong.Parse(hex.Substring(16), NumberStyles.HexNumber));
        }

        public override string ToString() { return u0.ToString("x16") + u1.ToString("x16"); }
    }
}
