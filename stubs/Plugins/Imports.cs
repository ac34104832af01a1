// Stand-in for libraries whose namespaces src only imports (no member is used): Camio.Utility,
// Malee, Malee.List (Reorderable List), ILRuntime.Runtime, ILRuntime.Runtime.Intepreter, Privatia
// and UnityEngine.UI.Extensions. One small type each, so each namespace exists.
using System;

namespace Camio.Utility
{
	public static class CamioUtility
	{
	}
}

namespace Malee
{
	/// <summary>Shows a list field as a reorderable list in the inspector.</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class ReorderableAttribute : Attribute
	{
	}
}

namespace Malee.List
{
	/// <summary>A list that the inspector shows as reorderable.</summary>
	[Serializable]
	public class ReorderableArray<T> : System.Collections.Generic.List<T>
	{
	}
}

namespace ILRuntime.Runtime
{
	/// <summary>An error raised by the interpreter.</summary>
	public class ILRuntimeException : Exception
	{
	}
}

namespace ILRuntime.Runtime.Intepreter
{
	/// <summary>An instance of a type from the interpreted assembly.</summary>
	public class ILTypeInstance
	{
	}
}

namespace Privatia
{
	public static class PrivatiaInfo
	{
	}
}

namespace UnityEngine.UI.Extensions
{
	public static class UIExtensionsInfo
	{
	}
}
