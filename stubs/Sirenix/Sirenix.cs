// Stand-in for Odin Inspector and Odin Serializer (Sirenix): SerializedMonoBehaviour is a plain
// MonoBehaviour here, as serialized values come from the blank scene, not from Odin's data.
using System;
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public class SerializedMonoBehaviour : MonoBehaviour { }
}

namespace Sirenix.Serialization
{
    // The game imports the namespace without using it; this is the one type it needs to exist.
    // BlankScene treats fields carrying it as serialized.
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class OdinSerializeAttribute : Attribute { }
}
