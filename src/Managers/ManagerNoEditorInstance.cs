/*
 * Marker attribute with no members, usable only on classes.
 */
namespace Managers
{
	using System;

	[AttributeUsage(AttributeTargets.Class)]
	public class ManagerNoEditorInstance : Attribute
	{

	}
}
