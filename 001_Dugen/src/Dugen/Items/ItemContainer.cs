/*
 * Places an item at a dungeon position with a flag word. The only flag handled here is the
 * invisibility bit. The save struct records position and flags but not the item.
 */
namespace Dugen.Items
{
    public  class ItemContainer
    {
	protected DungeonPos pos;
	protected Item item;

	public int flags;

	public ItemContainer(DungeonPos pos, Item item)
	{
	    this.pos = pos;
	    this.item = item;
	}

	/// <summary>
	/// Fills the position field by field instead of taking a DungeonPos.
	/// </summary>
	public ItemContainer(int x, int y, Item item)
	{
	    this.pos.X = x;
	    this.pos.Y = y;
	    this.item = item;
	    this.flags = 0;
	}

	public ItemContainer(int x, int y, Item item, int flags)
	{
	    this.pos.X = x;
	    this.pos.Y = y;
	    this.item = item;
	    this.flags = flags;
	}

	public void SetHidden(bool toSet)
	{
	    if(toSet)
		SetInvisible();
	    else
		SetVisible();
	}

	public void SetInvisible()
	{
	  flags |= (int)ItemContainerFlags.CONTAINER_INVISIBLE;
	}

	/// <summary>
	/// Subtracts the bit only when it is set, so calling this on a visible container leaves the
	/// other flags untouched.
	/// </summary>
	public void SetVisible()
	{
	  if((flags & (int)ItemContainerFlags.CONTAINER_INVISIBLE) == (int)ItemContainerFlags.CONTAINER_INVISIBLE){
	    flags-=(int)ItemContainerFlags.CONTAINER_INVISIBLE;
	  }
	}

	public bool IsHidden()
	{
	  return (flags & (int)ItemContainerFlags.CONTAINER_INVISIBLE) == (int)ItemContainerFlags.CONTAINER_INVISIBLE;
	}

	public Item GetItem()
	{
	    return item;
	}

	public void RemoveItem()
	{
	    this.item = null;
	}

	public void SetItem(Item itemToSet)
	{
	    this.item = itemToSet;
	}

	public DungeonPos GetPos()
	{
	    return this.pos;
	}

	/// <summary>
	/// Only position and flags go into the struct; the item is not included.
	/// </summary>
	public ItemContainerSaveStruct GetSaveStruct()
	{
	  return new ItemContainerSaveStruct() {pos_x = this.pos.X, 
	    pos_y = this.pos.Y,
	    flags = this.flags};
	}
    }
}
