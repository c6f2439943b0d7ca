// Stand-in for the engine's serializer on a new component: a serialized array field left null by the
// script starts as an empty array, as the engine gives it.
using System;
using System.Reflection;

namespace UnityEngine
{
    public sealed partial class GameObject
    {
        static void EmptySerializedArrays(Component c)
        {
            for (Type t = c.GetType(); t != null && t.Assembly != typeof(GameObject).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.FieldType.IsArray && f.FieldType.GetArrayRank() == 1 && Engine.Serialized(f) && f.GetValue(c) == null)
                        f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
        }
    }
}
