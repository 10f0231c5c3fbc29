/*
 * A serializable list of 2D positions, such as the dock positions of a floor.
 */
using System;
using UnityEngine;

namespace aldetor.datatypes
{
	[Serializable]
	public class Vector2List : GenericList<Vector2>
	{
	}
}
