using Beldera.Gameserver.Debugger;
using TMPro;
using UnityEngine;

namespace GamePlayer.Scenes
{
    /// <summary>
    /// The testers' debug tool in the first scene: the Debugger (kept across scenes once started) with
    /// its settings asset and the label that shows the last warning or error.
    /// </summary>
    public class DebuggerScene : SceneSetup
    {
        public override string[] Scenes { get { return new[] { "menu" }; } }

        public override void Build()
        {
            var debugger = new GameObject("Debugger").AddComponent<Debugger>();
            debugger.settings = DebuggerSettings.Instance;
            debugger.lastError = new GameObject("LastError").AddComponent<TMP_Text>();
        }
    }
}
