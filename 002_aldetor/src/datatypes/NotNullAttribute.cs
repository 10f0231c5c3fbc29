/*
 * Marks a serialized field that must hold a value; SanityCheckUtil.checkAttributes reports it when
 * it is null.
 */
using System;

namespace aldetor.datatypes
{
	[AttributeUsage(AttributeTargets.Field)]
	public class NotNullAttribute : Attribute
	{
	}
}
