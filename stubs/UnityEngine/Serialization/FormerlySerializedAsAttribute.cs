// Stand-in for Unity's UnityEngine.Serialization namespace: imported by the game, no member of it is used.
using System;

namespace UnityEngine.Serialization
{
    public class FormerlySerializedAsAttribute : Attribute { }
}
