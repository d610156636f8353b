using Dugen.Items;

namespace Dugen
{
	public class BerserkerSkillImpl : SkillImpl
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

			
			/* Return suppose it had done something otherwise - do not change power and speed if not in rage */
			if (! active) {
				return false;
			}
			
			Stats ustat = data.userStats;
						
			ustat.AddTraitChange(Trait.POWER, StatsChangeType.CHANGE_RELATIVE, data.skill.param[0], 1,
				StatsChangeSource.SOURCE_PASSIVE_SKILL, data.skill); /* 1 turn = stat active */
			ustat.AddTraitChange(Trait.SPEED, StatsChangeType.CHANGE_RELATIVE, data.skill.param[1], 1,
				StatsChangeSource.SOURCE_PASSIVE_SKILL, data.skill);
			ustat.AddTraitChange(Trait.MAX_MP, StatsChangeType.CHANGE_RELATIVE, - data.skill.param[2], 1,
				StatsChangeSource.SOURCE_PASSIVE_SKILL, data.skill);
						
			/* Something custom specifically for berserker - special berserk status */
			ustat.SetBerserk(true);
			return true;
		}
		#endregion
	}
}
