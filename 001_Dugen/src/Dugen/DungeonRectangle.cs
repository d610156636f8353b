/*
 * A mutable rectangle given by its top-left corner and a far corner that DungeonPos.InRect treats
 * as exclusive.
 */
namespace Dugen
{
	public class DungeonRectangle
	{
		public int x;
		public int y;
		public int maxx;
		public int maxy;

		public DungeonRectangle(int x, int y, int maxx, int maxy)
		{
			this.x = x;
			this.y = y;
			this.maxx = maxx;
			this.maxy = maxy;
		}
	}
}
