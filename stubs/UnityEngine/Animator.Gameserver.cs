// Stand-in for the engine's Animator: StringToHash, a stable hash of a name.
namespace UnityEngine
{
    public partial class Animator : Behaviour
    {
        public static int StringToHash(string name)
        {
            int hash = unchecked((int)2166136261);
            foreach (char c in name) hash = unchecked((hash ^ c) * 16777619);
            return hash;
        }
    }
}
