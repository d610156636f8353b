/*
 * Gives a player an infinite-duration SPEED bonus of param[0] while the BODY slot holds armor
 * whose subtype is LIGHT, and marks the skill activated or not to match. Non-players return false.
 * An empty slot or a non-armor item also returns false and deactivates the skill.
 */
using Dugen.Items;

namespace Dugen
{
	public class LightArmorSkillImpl: SkillImpl
	{
	   /* Adds "fake" passive stat change to speed with infinite duration if only armor equipped is light */
		#region implemented abstract members of SkillImpl

		public override bool Process (PassiveSkillData data, int[] istats)
		{
			if (! data.user.IsPlayer()) {
				return false;
			}
				
			EquippedMonster equippedPlayer = (EquippedMonster) data.user;
			Equipment equipment = equippedPlayer.GetEquipment();
				ActivatedSkills skilllist = equippedPlayer.GetActivatedSkills();
			/* Check armor - must be LIGHT */
			Item armorItem = equipment.GetItemAt(EquipmentPlace.BODY);
			if (armorItem == null) {
				skilllist.SetActivated(data.skill, false);
				return false;
			} 
			ArmorItemDefinition def = armorItem.GetBaseItem() as ArmorItemDefinition;
			if (def == null) {
				skilllist.SetActivated(data.skill, false);
				return false;
			}
			
			if (def.subtype == ArmorType.LIGHT) {
				/* Apply SPEED adjustment */
				data.userStats.AddTraitChange(Trait.SPEED, 
					StatsChangeType.CHANGE_ABSOLUTE, data.skill.param[0], TraitChangeStruct.INFINITE,
					StatsChangeSource.SOURCE_PASSIVE_SKILL, data.skill);
					skilllist.SetActivated(data.skill, true);
			} else {
				skilllist.SetActivated(data.skill, false);
			}
			
			// True is returned whenever body armor is found, even when it is not light and no
			// bonus was added.
			return true;
		}
		#endregion
	}
}
