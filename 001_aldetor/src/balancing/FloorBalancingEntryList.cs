/*
 * Serializable list of per-level floor entries; FloorBalancing reads level n from index n-1.
 */
using System;
using aldetor.datatypes;
using UnityEngine;


namespace aldetor.balancing
{
	[Serializable]
	public class FloorBalancingEntryList : GenericList<FloorBalancingEntry>
	{
	}
}
