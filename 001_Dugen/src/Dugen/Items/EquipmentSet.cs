/*
 * Defines an equipment set: its name, drop value, armor subtype, one base definition per slot, its
 * own trait changes, and up to three bonus tiers indexed by piece count minus three.
 */
namespace Dugen.Items {
	public class EquipmentSet {
		public TraitChangeDef[] traitChanges = new TraitChangeDef[TraitChangeDef.MAX_TRAIT_CHANGES];
		public string name;
		public int drop;
		public ArmorType subtype;
		public ItemBaseDefinition helmet;
		public ItemBaseDefinition armor;
		public ItemBaseDefinition ring;
		public ItemBaseDefinition amulet;
		public ItemBaseDefinition boots;
		public int allTraitChanges;
		/// <summary>
		/// Index 0 is for three pieces, 1 for four and 2 for five.
		/// </summary>
		public EquipmentSetBonus[] setBonuses = new EquipmentSetBonus[3];

		public EquipmentSet() {
			name = null;

			for (int z = 0; z < 3; ++z) {
				setBonuses[z] = null;
			}
		}

		public void AddTrait(Trait trait, int value, int random, StatsChangeType type) {
			if (allTraitChanges == TraitChangeDef.MAX_TRAIT_CHANGES) {
				return;
			}

			traitChanges[allTraitChanges] = new TraitChangeDef(trait, value, random, type);
			allTraitChanges++;
		}

		public void AddTrait(TraitChangeDef cdef) {
			if (allTraitChanges == TraitChangeDef.MAX_TRAIT_CHANGES) {
				return;
			}

			traitChanges[allTraitChanges] = cdef;
			allTraitChanges++;
		}

		public void SetItem(ItemBaseDefinition idef) {
			// Item types other than the five slot types are ignored. A definition for a slot that
			// is already filled replaces the old one.
			switch (idef.type) {
				case ItemType.ARMOR: {
						armor = idef;
						break;
					}

				case ItemType.RING: {
						ring = idef;
						break;
					}

				case ItemType.AMULET: {
						amulet = idef;
						break;
					}

				case ItemType.HELMET: {
						helmet = idef;
						break;
					}

				case ItemType.BOOTS: {
						boots = idef;
						break;
					}
			}
		}

		public void SetBonus(int index, EquipmentSetBonus setBonus) {
			// The index must be 0 to 2, or the array access throws IndexOutOfRangeException.
			setBonuses[index] = setBonus;
		}

		public EquipmentSetBonus GetBonus(int items) {
			if ((items < 3) || (items > 5)) {
				return null;
			}

			// Walks down from the tier for the given count, so a missing tier inherits the next
			// lower one. For example, 5 items with only tiers 0 and 1 set returns tier 1, the
			// four-piece bonus. Counts below three or above five return null.
			for (int z = items - 3; z >= 0; z--) {
				if (setBonuses[z] != null) {
					return setBonuses[z];
				}
			}

			return null;
		}
	}
}
