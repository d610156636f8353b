using System;

using Dugen.Items;

namespace Dugen
{
	public class CharmedArmorSkillImpl : SkillImpl
	{
		#region implemented abstract members of SkillImpl

		public override bool Process (PassiveSkillData data, int[] istats)
		{	
			if (! data.user.IsPlayer()) {
				return false;
			}
			
			EquippedMonster equippedPlayer = (EquippedMonster) data.user;
			ActivatedSkills skilllist = equippedPlayer.GetActivatedSkills();
				
			/* Go over all the items and search for absolute values that are passing the trait filter and should be applied */
			ItemFactory itemFactory = ItemFactory.GetInstance();
			Skill skUsage = data.skill;
			int percentage = skUsage.param[0];
			Equipment equipment = equippedPlayer.GetEquipment();
			int placeNumber = equipment.GetPlacesNumber();
			
			bool did = false;
			/* Enumerate all the places */
			for (int i = 0; i < placeNumber; i++) {
				EquipmentItem equipmentItem = equipment.GetItemAt(i);
				if (equipmentItem != null && equipmentItem.GetItemType() != ItemType.WEAPON) {
					/* Got equipped item */
					if (equipmentItem.HaveSuffix()) {
						/* With suffix - test suffix */
						string suffixName = equipmentItem.GetSuffix();
						NameTraitDefinition defin = itemFactory.GetSuffixDefinition(suffixName);
						/* Check if a non-elemental trait has been defined as absolute change - if so apply the scale defined
						 * by param[0] on it and apply trait change of modified value to item.
						 */
						if (defin != null) {
							for (int j = 0; j < defin.allTraitChanges; j++) {
								TraitChangeDef def = defin.traitChanges[j];
								if (def.type == StatsChangeType.CHANGE_ABSOLUTE 
								    && def.value >= 0
									&& def.trait != Trait.RESISTANCE_POISON
									&& def.trait != Trait.RESISTANCE_FREEZE
									&& def.trait != Trait.RESISTANCE_FIRE
									&& def.trait != Trait.RESISTANCE_LIGHTNING
									&& def.trait != Trait.RESISTANCE_CHARM
								    && def.trait != Trait.RESISTANCE_STUN) {
									/* Yes! - DO IT */
									int adjustment = (int)  Math.Round( ((float)def.value * percentage / 100));
									if (adjustment != 0) {
										data.userStats.AddTraitChange(def.trait, StatsChangeType.CHANGE_ABSOLUTE, adjustment
										                          , TraitChangeStruct.INFINITE, StatsChangeSource.SOURCE_PASSIVE_SKILL, skUsage);
										did = true;
									}
								}
							}
						} 
					}
				}
			}
			skilllist.SetActivated(skUsage, did);
			
			return true;
		}
		#endregion
		
		
	}
}
