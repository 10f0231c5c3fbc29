/*
 * Stores floor unlocks and answers questions that assume ascending level order, which Sort sets
 * up. Both lookups scan from the start and stop at the first entry above the given level.
 */
using System;
using aldetor.datatypes;
using UnityEngine;


namespace aldetor.balancing
{
	[Serializable]
	public class FloorUnlockList:GenericList<FloorUnlockEntry>
	{
		public void Sort()
		{
			data.Sort((FloorUnlockEntry _e1, FloorUnlockEntry _e2) => {return _e1.Level.CompareTo(_e2.Level);});
		}

		public bool IsUnlocked(FloorUnlockType _type, int _level)
		{
			for (int i = 0; i < data.Count; i++)
			{
				if (data[i].Level > _level)
				{
					return false;
				}

				if (data[i].Type == _type)
				{
					return true;
				}
			}

			return false;
		}

		public FloorUnlockType GetNextUnlock(int _level, out int _minLevel, out int _maxLevel)
		{
			_minLevel = 0;
			_maxLevel = 0;

			for (int i = 0; i < data.Count; i++)
			{
				if (data[i].Level > _level)
				{
					_maxLevel = data[i].Level;
					if (i > 0)
					{
						_minLevel = data[i - 1].Level;
					}
					else
					{
						// With unlocks at 5 and 10, level 3 gives min 1 and max 5, and level 7
						// gives min 5 and max 10.
						_minLevel = 1;
					}

					return data[i].Type;
				}
			}

			return FloorUnlockType.None;
		}
	}
}
