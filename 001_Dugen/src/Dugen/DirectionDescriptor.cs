/*
 * Describes each grid step as an (dx, dy) offset with two precomputed angles, kept in a static
 * table whose order must match the Direction enum, because indices and Direction values are cast
 * into each other both ways.
 */
using System;

namespace Dugen
{
	/// Indexed by Direction; entry NONE is the centre.
	public class DirectionDescriptor
	{
		public string name;
		public int dx;
		public int dy;
		public float ratio;
		public float angle;
		public float normalAngle;

		public DirectionDescriptor(string name, int dx, int dy, float ratio)
		{
			this.name = name;
			this.dx = dx;
			this.dy = dy;
			this.ratio = ratio;
			// Angles are in radians with y growing southward; for north (0,-1) angle is -π/2 and
			// normalAngle is Atan2(0, 1) = 0, for east normalAngle is π/2.
			angle = (float)Math.Atan2(dy, dx);
			normalAngle = (float)Math.Atan2(dx, -dy);
		}

		public static DirectionDescriptor[] directions = {
			new DirectionDescriptor("north", 0, -1, 0.5f),
			new DirectionDescriptor("south", 0, 1, 0.5f),
			new DirectionDescriptor("west", -1, 0, 0.5f),
			new DirectionDescriptor("east", 1, 0, 0.5f),
			new DirectionDescriptor("none", 0, 0, 1.0f)
		};

		/// <summary>
		/// Exact, case-sensitive match; an unknown name yields NONE, the same as "none" itself.
		/// </summary>
		public static Direction GetByName(string name)
		{
			for (int i = 0; i < directions.Length; i++)
			{
				if (directions[i].name == name)
				{
					return (Direction)i;
				}
			}
			return Direction.NONE;
		}

		public static Direction RotateClockwise(Direction d)
		{
			switch (d)
			{
				case Direction.NORTH:
					return Direction.EAST;
				case Direction.EAST:
					return Direction.SOUTH;
				case Direction.SOUTH:
					return Direction.WEST;
				case Direction.WEST:
					return Direction.NORTH;
			}
			// NONE and any value outside the four compass cases come back unchanged.
			return d;
		}
	}
}
