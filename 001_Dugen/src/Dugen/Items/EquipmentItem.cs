/*
 * Equipment that can carry trait changes and an optional granted skill, plus a static table that
 * maps each item kind to the body slot it occupies. Setters store the given array and skill as
 * they are, getters read them back, and GetEquipmentSaveStruct reduces both to plain numbers for
 * saving.
 */
namespace Dugen.Items
{
    public class EquipmentItem : Item
    {
        protected TraitChange[] traitChanges;  // changes to character traits if wearing this item
        protected Skill addedSkill; // skill automatically added

        /// <summary>
        /// GetPlaceFor scans this table in order and returns the first match, so SHIELD gives ARM2.
        /// </summary>
        public static PlaceTypeBind[] placeTypeBinds = new PlaceTypeBind[]{ new PlaceTypeBind(ItemType.ARMOR,EquipmentPlace.BODY),
                                                                           new PlaceTypeBind(ItemType.WEAPON,EquipmentPlace.ARM1),
                                                                           new PlaceTypeBind(ItemType.SHIELD,EquipmentPlace.ARM2),
                                                                           new PlaceTypeBind(ItemType.RING,EquipmentPlace.PALM),
                                                                           new PlaceTypeBind(ItemType.AMULET,EquipmentPlace.NECK),
                                                                           new PlaceTypeBind(ItemType.HELMET,EquipmentPlace.HEAD),
                                                                           new PlaceTypeBind(ItemType.BOOTS,EquipmentPlace.LEG) };

        /// <summary>
        /// Any type without a binding falls through the loop and gets EquipmentPlace.ALL.
        /// </summary>
        public static EquipmentPlace GetPlaceFor(ItemType type)
        {
            for (int n=0;n<placeTypeBinds.Length;n++)
            {
                if (placeTypeBinds[n].type==type) return placeTypeBinds[n].place;
            }

            // should never reach this line, so this is an error
            return EquipmentPlace.ALL;
        }

        public EquipmentItem(string name, ItemDefinition itemDefinition)
            : base(name, itemDefinition)
        {

        }

        public void SetAddedSkill(Skill skill)
        {
            addedSkill = skill;
        }

        public Skill GetAddedSkill()
        {
            return addedSkill;
        }

        public void SetTraitChanges(TraitChange[] changes)
        {
            traitChanges = changes;
        }

        public int GetTraitChangesNumber()
        {
            // Before SetTraitChanges is called, or after it is given null, the count is 0.
            if (traitChanges == null)
                return 0;

            return traitChanges.Length;
        }

        public TraitChange GetTraitChange(int i)
        {
            // i must lie between 0 and GetTraitChangesNumber() minus 1.
            return traitChanges[i];
        }

        public EquipmentItemSaveStruct GetEquipmentSaveStruct(FactorySkillSaveStruct[] skillTable)
        {
            EquipmentItemSaveStruct est = new EquipmentItemSaveStruct();
            // Only the number of changes is stored, not the changes themselves.
            est.traitChanges = GetTraitChangesNumber();

            // -1 marks that no skill is granted; otherwise SkillFactory.SkillIndex finds the
            // skill's index in the given skillTable.
            if (addedSkill == null)
                est.skill_id = -1;
            else
                est.skill_id = SkillFactory.SkillIndex(skillTable, addedSkill);

            return est;
        }
    }
}
