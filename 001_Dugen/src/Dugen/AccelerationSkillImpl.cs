using Dugen.Items;

namespace Dugen
{
	public class AccelerationSkillImpl: SkillImpl
	{
		#region implemented abstract members of SkillImpl

		public override bool Process (PassiveSkillData data, DungeonProcessor processor)
		{
			/* Should be active in red rage */
			bool active = data.userStats.HaveRage();
			
			/* Update activated skills list */
			ActivatedSkills skillist = data.user.GetActivatedSkills();
				
			if (skillist != null) {
				skillist.SetActivated(data.skill, active);
			}

			
			/* Return suppose it had done something otherwise - do not change speed if not in rage */
			if (! active) {
				return false;
			}
			
			Stats ustat = data.userStats;
			
			ustat.AddTraitChange(Trait.SPEED, StatsChangeType.CHANGE_RELATIVE, data.skill.param[0], 1,
				StatsChangeSource.SOURCE_PASSIVE_SKILL, data.skill);
	
			return true;
		}
		#endregion
	}
}
