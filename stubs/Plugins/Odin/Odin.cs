// Stand-in for Odin Inspector/Serializer (Sirenix): the MonoBehaviour base whose Dictionary fields the
// engine stand-in serializes, and the Sirenix.Serialization namespace with its field attribute.
using System;
using UnityEngine;

namespace Sirenix.OdinInspector
{
	/// <summary>A MonoBehaviour whose fields Odin serializes too, dictionaries included.</summary>
	public abstract class SerializedMonoBehaviour : MonoBehaviour
	{
	}
}

namespace Sirenix.Serialization
{
	/// <summary>Marks a field for Odin's serializer.</summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class OdinSerializeAttribute : Attribute
	{
	}
}
