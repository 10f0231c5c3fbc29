/*
 * Marks a serialized Sprite field whose picture the editor shows beside the field; it has no effect
 * at run time.
 */
using System;

namespace aldetor.datatypes
{
	[AttributeUsage(AttributeTargets.Field)]
	public class PreviewSpriteAttribute : Attribute
	{
	}
}
