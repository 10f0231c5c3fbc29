/*
 * A serializable list that the balancing and UI lists derive from; subclasses read the list itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace aldetor.datatypes
{
	[Serializable]
	public class GenericList<T>
	{
		[SerializeField]
		protected List<T> data = new List<T>();

		public int Count
		{
			get { return data.Count; }
		}

		public T this[int _index]
		{
			get { return data[_index]; }
		}

		public void Add(T _item)
		{
			data.Add(_item);
		}
	}
}
