/*
 * A chest is an item container placed at a dungeon position.
 */
using Dugen.Items;

using Dugen;

namespace Dugen
{
	public class Chest : ItemContainer
	{
		public Chest(DungeonPos pos, Item item) : base(pos, item)
		{
		}
	}
}
