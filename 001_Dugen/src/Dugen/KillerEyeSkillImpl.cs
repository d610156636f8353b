using Dugen.Items;

namespace Dugen
{
	public class KillerEyeSkillImpl: SkillImpl
	{
	   /* Adds "fake" passive stat change to CRITICAL with infinite duration  if weapon (ARM1) equipped */
		#region implemented abstract members of SkillImpl

		public override bool Process (PassiveSkillData data, int[] istats)
		{
			if (! data.user.IsPlayer()) {
				return false;
			}
				
			EquippedMonster equippedPlayer = (EquippedMonster) data.user;
			Equipment equipment = equippedPlayer.GetEquipment();
			Item weapon = equipment.GetItemAt(EquipmentPlace.ARM1);
			if (weapon == null) {
				return false;
			} 
			/* Apply CRITICAL adjustment */
			data.userStats.AddTraitChange(Trait.CRITICAL, 
				StatsChangeType.CHANGE_ABSOLUTE, data.skill.param[0], TraitChangeStruct.INFINITE,
				StatsChangeSource.SOURCE_PASSIVE_SKILL, data.skill);
				
			return true;
		}
		#endregion
	}
}
