/*
 * Defines what an item type is made of and builds EquipmentItem instances from it. A base
 * definition holds drop data, an optional skill, an equipment set and up to MAX_TRAIT_CHANGES
 * trait changes in a preallocated array, with allTraitChanges counting the filled slots. Both
 * CreateItem overloads construct the item from this definition and copy the unique flag onto it.
 */
namespace Dugen.Items
{
    public class ItemDefinition
    {
	public string name = "nonono";
	public ItemType type;
	public bool unique = false;
    }

    public class ItemBaseDefinition : ItemDefinition
    {
	public int drop = 0;
	public Skill skill = null;
	public EquipmentSet equipmentSet = null;
	/// <summary>
	/// Sized once from MAX_TRAIT_CHANGES; slots at or beyond allTraitChanges hold default values.
	/// </summary>
	public TraitChangeDef []traitChanges = new TraitChangeDef[TraitChangeDef.MAX_TRAIT_CHANGES];
	public int allTraitChanges = 0;

	public void SetItemData(EquipmentItem item)
	{
	  item.SetUnique(unique);
	}

	/// <summary>
	/// Once all slots are filled, further traits are ignored silently. The ref local writes the new
	/// value straight into the array slot.
	/// </summary>
	public void AddTrait(Trait trait, int value, int random, StatsChangeType type)
	{
	  if(allTraitChanges == TraitChangeDef.MAX_TRAIT_CHANGES)
	    return;

	  ref TraitChangeDef cdef = ref traitChanges[allTraitChanges];

	  cdef = new TraitChangeDef(trait, value, random, type);

	  allTraitChanges++;
	}

	public void AddTrait(TraitChangeDef cdef)
	{
	  if(allTraitChanges == TraitChangeDef.MAX_TRAIT_CHANGES)
	    return;

	  traitChanges[allTraitChanges] = cdef;

	  allTraitChanges++;
	}

	public void SetSkill(Skill skill)
	{
	    this.skill = skill;
	}

	public Skill GetSkill()
	{
	    return skill;
	}

	public virtual EquipmentItem CreateItem()
	{
	  EquipmentItem ei = new EquipmentItem(name, this);
	  SetItemData(ei);
	  return ei;
	}

	/// <summary>
	/// Builds the item the same way as the parameterless overload. Subclasses can override it to
	/// use the save struct.
	/// </summary>
	public virtual EquipmentItem CreateItem(ItemSaveStruct iss)
	{
	  EquipmentItem ei = new EquipmentItem(name, this);
	  SetItemData(ei);
	  return ei;
	}
    }

    public class ArmorItemDefinition : ItemBaseDefinition
    {
	public ArmorType subtype = ArmorType.NONE;

	public ArmorItemDefinition(ItemType type, ArmorType subtype)
	{
	    this.type = type;
	    this.subtype = subtype;
	}
    }
}
