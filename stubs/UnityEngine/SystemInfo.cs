// Stand-in for the engine's SystemInfo: this device's id, name and model. The id is DEVICE_ID from
// the environment when set (to run as another device), else a fixed id for this machine.
using System;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier = Environment.GetEnvironmentVariable("DEVICE_ID") ?? "device-1";
        public static string deviceName = Environment.MachineName;
        public static string deviceModel = "PC";
    }
}
