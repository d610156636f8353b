/*
 * Stores objects in two parallel lists, one for the objects and one marking which slots are live,
 * so an object's index does not shift when others are removed.
 */
using System.Collections.Generic;

namespace Dugen
{
	/// Slots keep their index: RemoveAtIndex only frees a slot, Add reuses the first free one.
	public class ObjectPool<T>
	{
		private List<T> objects;
		private List<bool> valid;

		public ObjectPool(int capacity)
		{
			objects = new List<T>(capacity);
			valid = new List<bool>(capacity);
		}

		/// <summary>
		/// Counts every slot, freed ones included; GetValidArray gives only the live objects.
		/// </summary>
		public int Count()
		{
			return objects.Count;
		}

		public void Add(T obj)
		{
			// Linear search for the first freed slot, so Add costs time proportional to the pool
			// size.
			int i = valid.IndexOf(false);
			if (i < 0)
			{
				objects.Add(obj);
				valid.Add(true);
				return;
			}
			objects[i] = obj;
			valid[i] = true;
		}

		public T Get(int index)
		{
			return objects[index];
		}

		public bool IsValidAtIndex(int index)
		{
			return valid[index];
		}

		public bool GetIfValid(int index, out T obj)
		{
			// A freed slot still hands back its old object, so the bool result must be checked.
			obj = objects[index];
			return valid[index];
		}

		public void RemoveAtIndex(int index)
		{
			// The reference stays in the list until the slot is reused or Clear runs.
			valid[index] = false;
		}

		public void Clear()
		{
			objects.Clear();
			valid.Clear();
		}

		public ObjectPool<T> Clone()
		{
			// Shallow copy: both pools share the same object references but have independent slot
			// lists.
			ObjectPool<T> pool = new ObjectPool<T>(objects.Count);
			pool.objects.AddRange(objects);
			pool.valid.AddRange(valid);
			return pool;
		}

		public T[] GetValidArray()
		{
			List<T> list = new List<T>();
			for (int i = 0; i < objects.Count; i++)
			{
				if (valid[i])
					list.Add(objects[i]);
			}
			return list.ToArray();
		}
	}
}
