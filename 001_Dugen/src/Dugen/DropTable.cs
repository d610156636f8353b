/*
 * Holds weighted entries and picks one at random in proportion to its weight; the running total is
 * computed only when Build is called.
 */
using System.Collections.Generic;

namespace Dugen
{
	public struct DropStruct<T>
	{
		public T obj;
		public int drop;
	}

	/// Weighted random table: Add entries, Build, then Get picks one with chance drop/Count().
	public class DropTable<T>
	{
		private List<DropStruct<T>> drops;
		/// <summary>
		/// Sum of weights as of the last Build; Add does not touch it, so entries added later
		/// cannot be drawn until Build runs again.
		/// </summary>
		private int total = 0;

		public DropTable()
		{
			drops = new List<DropStruct<T>>();
		}

		public DropTable(int capacity)
		{
			drops = new List<DropStruct<T>>(capacity);
		}

		public void Add(T obj, int drop)
		{
			DropStruct<T> ds;
			ds.obj = obj;
			ds.drop = drop;
			drops.Add(ds);
		}

		public void Add(DropTable<T> other)
		{
			// Copies the other table's entries but not its total; call Build afterwards.
			drops.AddRange(other.drops);
		}

		public void Build()
		{
			total = 0;
			foreach (DropStruct<T> ds in drops)
				total += ds.drop;
		}

		public T Get()
		{
			// Subtracts each weight until val falls below the current one: with weights 3 and 7,
			// val 5 skips the first (5-3=2) and returns the second. An empty table or a val past
			// every weight gives default(T).
			int val = Dice.RandomValue(total);
			foreach (DropStruct<T> ds in drops)
			{
				if (val < ds.drop)
					return ds.obj;
				val -= ds.drop;
			}
			return default(T);
		}

		public void Clear()
		{
			drops.Clear();
			total = 0;
		}

		public bool Empty()
		{
			return drops.Count == 0;
		}

		public int Count()
		{
			return total;
		}

		public int CountInList()
		{
			return drops.Count;
		}

		public List<DropStruct<T>> GetAllDrops()
		{
			return drops;
		}

		public DungeonObjectEnumerator<DropStruct<T>> GetAllDropsEnumerator()
		{
			return new DungeonObjectEnumerator<DropStruct<T>>(drops);
		}
	}
}
