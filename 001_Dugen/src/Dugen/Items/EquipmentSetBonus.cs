/*
 * One tier of set bonuses: trait changes and an optional skill, which EquipmentSet.GetBonus
 * returns for a count of set pieces.
 */
namespace Dugen.Items {
	public class EquipmentSetBonus {
		public TraitChangeDef[] traitChanges = new TraitChangeDef[TraitChangeDef.MAX_TRAIT_CHANGES];
		public int allTraitChanges;
		public Skill skill;
		public int items;

		public void AddTrait(Trait trait, int value, int random, StatsChangeType type) {
			// Traits past the capacity are ignored silently.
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

		/// <summary>
		/// Returns the whole backing array. Only the first GetAllChanges() entries are set, and the
		/// rest are null.
		/// </summary>
		public TraitChangeDef[] GetTraitChanges() {
			return traitChanges;
		}

		public int GetAllChanges() {
			return allTraitChanges;
		}

		public Skill GetSkill() {
			return skill;
		}

		public void SetSkill(Skill skill) {
			this.skill = skill;
		}
	}
}
