/*
 * A value-type grid coordinate with helpers for stepping by Direction, bounds checks and Manhattan
 * distance; any negative coordinate counts as invalid.
 */
namespace Dugen
{
	public struct DungeonPos
	{
		public int X;
		public int Y;

		public static readonly DungeonPos Invalid = new DungeonPos(-1, -1);

		public DungeonPos(int x, int y)
		{
			X = x;
			Y = y;
		}

		public DungeonPos(DungeonPos other)
		{
			X = other.X;
			Y = other.Y;
		}

		public bool IsInvalid()
		{
			return X < 0 || Y < 0;
		}

		public void MakeInvalid()
		{
			// Replaces the whole struct in place; as with every mutating method here, calling it
			// on a copy, such as a property result, changes only that copy.
			this = Invalid;
		}

		public void Set(DungeonPos other)
		{
			this = other;
		}

		public void Move(Direction d)
		{
			// Looks up the offset by enum value, so NONE adds (0, 0).
			X += DirectionDescriptor.directions[(int)d].dx;
			Y += DirectionDescriptor.directions[(int)d].dy;
		}

		/// <summary>
		/// Steps a copy first; only if it stays within 0..width-1 and 0..height-1 is it kept,
		/// otherwise the position is unchanged and false is returned.
		/// </summary>
		public bool Move(Direction d, int width, int height)
		{
			DungeonPos p = this;
			p.Move(d);
			if (p.X < 0 || p.Y < 0 || p.X >= width || p.Y >= height)
				return false;
			this = p;
			return true;
		}

		public void Validate(int width, int height)
		{
			// Math.Clamp throws when width or height is below 1, since the maximum would then be
			// below the minimum.
			X = System.Math.Clamp(X, 0, width - 1);
			Y = System.Math.Clamp(Y, 0, height - 1);
		}

		public bool SameAs(DungeonPos other)
		{
			return X == other.X && Y == other.Y;
		}

		public bool SameLine(DungeonPos other)
		{
			return X == other.X || Y == other.Y;
		}

		public int ManhattanLength(DungeonPos other)
		{
			return System.Math.Abs(X - other.X) + System.Math.Abs(Y - other.Y);
		}

		public bool InRange(DungeonPos other, int range)
		{
			return ManhattanLength(other) <= range;
		}

		public bool InRect(DungeonRectangle rect)
		{
			// maxx and maxy are exclusive bounds.
			return X >= rect.x && Y >= rect.y && X < rect.maxx && Y < rect.maxy;
		}
	}
}
