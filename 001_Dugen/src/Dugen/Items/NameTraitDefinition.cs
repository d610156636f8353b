/*
 * Describes one name affix: its drop value, level range, optional skill, and fixed-capacity lists
 * of trait changes and item type filters that are filled through the Add methods.
 */
namespace Dugen.Items {
	public class NameTraitDefinition {
		/// <summary>
		/// A shared placeholder with a null name and zero drop.
		/// </summary>
		public static NameTraitDefinition invalid = new NameTraitDefinition(null, 0);
		public string name;
		public int drop;
		public TraitChangeDef[] traitChanges;
		public ItemTypeInfo[] itemInfos;
		public int allTraitChanges;
		public int allItemInfos;
		public Skill skill;
		public int minLevel;
		public int maxLevel;

		public NameTraitDefinition(string name, int drop) {
			traitChanges = new TraitChangeDef[TraitChangeDef.MAX_TRAIT_CHANGES];
			itemInfos = new ItemTypeInfo[ItemTypeInfo.MAX_ITEM_TYPE_INFO];
			allItemInfos = 0;
			allTraitChanges = 0;
			this.drop = drop;
			this.name = name;
			this.skill = null;
			minLevel = 0;
			maxLevel = 0;
		}

		public void AddTrait(Trait trait, int value, StatsChangeType type) {
			// Once the array is full, further traits are dropped silently. allTraitChanges counts
			// the filled slots, and entries past it stay null.
			if (allTraitChanges == TraitChangeDef.MAX_TRAIT_CHANGES) {
				return;
			}

			// Affix traits always get a random part of 0.
			traitChanges[allTraitChanges] = new TraitChangeDef(trait, value, 0, type);
			allTraitChanges++;
		}

		public void SetSkill(Skill skill) {
			this.skill = skill;
		}

		public Skill GetSkill() {
			return skill;
		}

		public void AddTrait(TraitChangeDef cdef) {
			if (allTraitChanges == TraitChangeDef.MAX_TRAIT_CHANGES) {
				return;
			}

			traitChanges[allTraitChanges] = cdef;
			allTraitChanges++;
		}

		public void AddTypeFilter(ItemTypeInfo info) {
			// Type filters have the same silent cap; allItemInfos counts the filled entries.
			if (allItemInfos == ItemTypeInfo.MAX_ITEM_TYPE_INFO) {
				return;
			}

			itemInfos[allItemInfos] = info;
			allItemInfos++;
		}
	}
}
