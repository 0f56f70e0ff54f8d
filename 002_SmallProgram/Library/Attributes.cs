namespace BriteLio.SmallProgram.Library
{
	using System;

	/// <summary>
	/// Marks a type that programs can use; the editor lists it for completion and the import
	/// compiler accepts it as an object.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class SmallProgramTypeAttribute : Attribute
	{
	}

	/// <summary>
	/// Keeps a type or member out of the editor's completion list.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Event)]
	public sealed class HideFromIntellisenseAttribute : Attribute
	{
	}
}
