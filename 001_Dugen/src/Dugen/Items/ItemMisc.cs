/*
 * Small value types shared by the item code. A pairing of item type with equipment place, applied
 * and defined trait changes, and a lookup table between item types and their text names.
 */
using Dugen;

namespace Dugen.Items
{
    public struct  PlaceTypeBind
    {
	public ItemType type;
	public EquipmentPlace place;

	public PlaceTypeBind(ItemType type, EquipmentPlace place)
	{
	    this.type = type;
	    this.place = place;
	}
    }

	public struct TraitChange
	{
	  public Trait trait;
	  public int value;

	  public StatsChangeType type;

	  public TraitChange(Trait trait, int value, StatsChangeType type)
	  {
	    this.trait = trait;
	    this.value = value;
	    this.type = type;
	  }

	  /// <summary>
	  /// Writes three Int32 values: trait, value, then change type. Load must read them in that
	  /// same order.
	  /// </summary>
	  public void Save(System.IO.BinaryWriter writer)
	  {
	    writer.Write((int)this.trait);
	    writer.Write(this.value);
	    writer.Write((int)this.type);
	  }

	  /// <summary>
	  /// Reads the three Int32 values in the order Save wrote them and casts each back to its enum.
	  /// </summary>
	  static public TraitChange Load(System.IO.BinaryReader reader)
	  {
	    return new TraitChange() {trait = (Trait)reader.ReadInt32(),
	     value = reader.ReadInt32(),
	     type = (StatsChangeType)reader.ReadInt32()};
	  }
	}

	/// <summary>
	/// Like TraitChange, but with an added random field alongside the base value.
	/// </summary>
	public struct TraitChangeDef
	{
	  public Trait trait;
	  public int value;
	  public int random;

	  public StatsChangeType type;

	  public TraitChangeDef(Trait trait, int value, int random, StatsChangeType type)
	  {
	    this.trait = trait;
	    this.value = value;
	    this.random = random;
	    this.type = type;
	  }
	  /// <summary>
	  /// Bounds ItemBaseDefinition.traitChanges. The field is static but not read-only, so its
	  /// value at array creation sets the size.
	  /// </summary>
	  public static int MAX_TRAIT_CHANGES = 8;
	}

    public struct ItemTypeName
    {
	public ItemType type;
	public string name;

	public ItemTypeName(ItemType type, string name)
	{
	    this.type = type;
	    this.name = name;
	}

	/// <summary>
	/// A linear search over itemTypeNames. An unknown string gives ItemType.NONE, the same result
	/// as "none".
	/// </summary>
	static public ItemType GetItemType(string str)
	{
	    int len = itemTypeNames.Length;

	    for(int i = 0; i < len; i++){
		if(itemTypeNames[i].name == str)
		    return itemTypeNames[i].type;
	    }

	    return ItemType.NONE;
	}

	static public string GetItemTypeName(ItemType type)
	{
	    int len = itemTypeNames.Length;

	    for(int i = 0; i < len; i++){
		if(itemTypeNames[i].type == type)
		    return itemTypeNames[i].name;
	    }
	    return null;
	}


	/// <summary>
	/// These must stay above itemTypeNames, whose initialiser copies the struct values in text
	/// order.
	/// </summary>
	static public ItemTypeName none = new ItemTypeName(ItemType.NONE, "none");
	static public ItemTypeName loot = new ItemTypeName(ItemType.LOOT, "loot");
	static public ItemTypeName potion = new ItemTypeName(ItemType.POTION, "potion");
	static public ItemTypeName weapon = new ItemTypeName(ItemType.WEAPON, "weapon");
	static public ItemTypeName armor = new ItemTypeName(ItemType.ARMOR, "armor");
	static public ItemTypeName shield = new ItemTypeName(ItemType.SHIELD, "shield");
	static public ItemTypeName ring = new ItemTypeName(ItemType.RING, "ring");
	static public ItemTypeName amulet = new ItemTypeName(ItemType.AMULET, "amulet");
	static public ItemTypeName helmet = new ItemTypeName(ItemType.HELMET, "helmet");
	static public ItemTypeName boots = new ItemTypeName(ItemType.BOOTS, "boots");

	/// <summary>
	/// The array order differs from the field order. Lookups do not depend on position, since each
	/// type and name appears once.
	/// </summary>
	static public ItemTypeName[] itemTypeNames = new ItemTypeName[]{none, 
		weapon, armor, shield, ring, amulet, helmet, boots, loot, potion};
    }
}
