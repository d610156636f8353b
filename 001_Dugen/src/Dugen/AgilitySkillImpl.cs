using Dugen.Items;

namespace Dugen
{
	public class AgilitySkillImpl: SkillImpl
	{
		/* Patch adding EVASION trait modifier */
		#region implemented abstract members of SkillImpl

		public override bool Process (PassiveSkillData data, DungeonProcessor processor)
		{
						
			/* Calculate evasion bonus */
			ActivatedSkills skilllist = data.user.GetActivatedSkills();
			
			if (! data.user.Moved()) {
				if (skilllist != null) {
					skilllist.SetActivated(data.skill, false);
				}
				return false;
			}
			
			int bonus = (data.userStats.GetTrait(Trait.SPEED) * data.skill.param[0]) / 10;
		
			/* Apply EVADE change - maintained as long as unit keeps moving */
			data.userStats.AddTraitChange(Trait.EVASION, 
					StatsChangeType.CHANGE_ABSOLUTE, bonus, 1, StatsChangeSource.SOURCE_PASSIVE_SKILL, data.skill);
			
			if (skilllist != null) {
				skilllist.SetActivated(data.skill, true);
			}

			return true;
		}
		#endregion
	}
}
