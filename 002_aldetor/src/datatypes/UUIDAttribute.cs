/*
 * Marks a serialized string field that holds a unique id, such as a screen's or a pooled prefab's
 * id. Where the serialized data leaves it empty, the loader gives it a new unique id.
 */
using System;

namespace aldetor.datatypes
{
	[AttributeUsage(AttributeTargets.Field)]
	public class UUIDAttribute : Attribute
	{
	}
}
