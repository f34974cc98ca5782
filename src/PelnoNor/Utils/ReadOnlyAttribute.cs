using System;

namespace PelnoNor.Utils
{
	/// <summary>
	/// Marks a field the inspector shows but does not let one edit.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class ReadOnlyAttribute : Attribute
	{
	}
}
