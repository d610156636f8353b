/*
 * Tests DropTable weighting, DungeonPos moves and bounds, and ObjectPool index reuse. The assembly
 * attribute runs tests one at a time, because tests share static state such as Dice.rnd.
 */
using System;
using Dugen;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dugen.Tests
{
	public class PrimitivesTests
	{
		[Fact]
		public void DropTablePicksByWeight()
		{
			DropTable<string> table = new DropTable<string>();
			table.Add("never", 0);
			table.Add("rare", 1);
			table.Add("common", 9);
			table.Build();
			// Count is the sum of the weights, 0+1+9 = 10. The zero-weight entry is never drawn.
			Assert.Equal(10, table.Count());
			Dice.rnd = new Random(7);
			int rare = 0;
			for (int i = 0; i < 1000; i++)
			{
				string got = table.Get();
				Assert.NotEqual("never", got);
				if (got == "rare")
					rare++;
			}
			// About 1000*1/10 = 100 rare draws are expected; with seed 7 the range 60 to 140
			// allows for spread.
			Assert.InRange(rare, 60, 140);
		}

		[Fact]
		public void PositionMovesAlongTheAxesAndStaysOnTheMap()
		{
			DungeonPos p = new DungeonPos(0, 1);
			// The copy keeps (0,1) after p moves, so assignment copies the position.
			DungeonPos copy = p;
			p.Move(Direction.SOUTH);
			Assert.True(p.SameAs(new DungeonPos(0, 2)));
			Assert.True(copy.SameAs(new DungeonPos(0, 1)));
			// The bounded Move returns false when leaving 0..4. West from (0,2) fails, and east
			// then gives (1,2).
			Assert.False(p.Move(Direction.WEST, 5, 5));
			Assert.True(p.Move(Direction.EAST, 5, 5));
			Assert.Equal(1, p.X);
			p.Move(Direction.NORTH);
			Assert.Equal(1, p.Y);
			Assert.True(p.InRange(new DungeonPos(3, 1), 2));
			// From (1,1), (3,2) lies outside range 2, so the measure is not the larger of the two
			// axis distances.
			Assert.False(p.InRange(new DungeonPos(3, 2), 2));
			p.MakeInvalid();
			Assert.True(p.IsInvalid());
			p = new DungeonPos(9, -3);
			p.Validate(5, 5);
			// Validate clamps (9,-3) into a 5 by 5 map, giving (4,0).
			Assert.True(p.SameAs(new DungeonPos(4, 0)));
		}

		[Fact]
		public void PoolKeepsIndicesAndFillsHoles()
		{
			ObjectPool<string> pool = new ObjectPool<string>(4);
			pool.Add("a");
			pool.Add("b");
			pool.Add("c");
			// Removing index 1 leaves a hole and keeps the other indices. The next Add fills the
			// hole, which brings Count back to 3.
			pool.RemoveAtIndex(1);
			string s;
			Assert.False(pool.GetIfValid(1, out s));
			Assert.True(pool.GetIfValid(2, out s));
			Assert.Equal("c", s);
			Assert.Equal(new[] { "a", "c" }, pool.GetValidArray());
			pool.Add("d");
			Assert.Equal("d", pool.Get(1));
			Assert.Equal(3, pool.Count());
		}
	}
}
