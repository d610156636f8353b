/*
 * Records which item type an entry describes. ArmorTypeInfo adds the armor subtype, which defaults
 * to NONE when not given.
 */
namespace Dugen.Items
{
    public class ItemTypeInfo
    {
	public ItemType itemType;

	public static int MAX_ITEM_TYPE_INFO = 10;
    }

    public class ArmorTypeInfo : ItemTypeInfo
    {

	public ArmorType armorType;

	public ArmorTypeInfo(ItemType itemType, ArmorType armorType)
	{
	    this.itemType = itemType;
	    this.armorType = armorType;
	}

	public ArmorTypeInfo(ItemType itemType)
	{
	    this.itemType = itemType;
	    this.armorType = ArmorType.NONE;
	}
    }
}
