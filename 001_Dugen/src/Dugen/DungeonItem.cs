/*
 * Plain data records for item drop entries, monster drop entries, and item names kept in several
 * grammatical forms along with a gender tag.
 */
using Dugen.Items;

namespace Dugen
{
	public struct DropItemDefinition
	{
		public string name;
		public ItemTypeInfo info;
	}
	
	public struct MonsterDropDefinition
	{
		public MonsterDefinition mdef;
		/// <summary>
		/// Dungeon.PlaceMonsters creates a monster for each entry with always set, before the
		/// random ones, and counts it toward the level's monster total.
		/// </summary>
		public bool always;
	}
	
	public enum LocalizedItemType
	{
		MALE,
		FEMALE,
		MIDDLE,
		MULTIPLE,
	}
	
	public struct LocalizedItem
	{
		public string male;
		public string female;
		public string middle;
		public string multiple;
		public LocalizedItemType gender;
	}
}
