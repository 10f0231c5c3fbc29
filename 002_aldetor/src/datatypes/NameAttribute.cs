/*
 * Gives a class a display name, such as the menu path under which the editor lists a tutorial
 * command ("Wait/Wait For Button").
 */
using System;

namespace aldetor.datatypes
{
	[AttributeUsage(AttributeTargets.Class)]
	public class NameAttribute : Attribute
	{
		public NameAttribute(string _name)
		{
		}
	}
}
